using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One crew member: icon, name, the player's level for it, contracts toward the next level, a count
/// when shown as a reward, and whether it sits in the deck.
/// </summary>
public class UICrewDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text nameTxt = null;

    [SerializeField]
    Text levelTxt = null;

    [SerializeField]
    Text contractsTxt = null;

    [SerializeField]
    UIProgressBar contractsProgress = null;

    [SerializeField]
    Text countTxt = null;

    [SerializeField]
    GameObject lockedRoot = null;

    [SerializeField]
    GameObject inDeckRoot = null;

    [SerializeField]
    Button deckButton = null;

    private PlayerCrew crew = null;

    //_____________________________________________________________________________________________
    void OnEnable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        // Any deck change can move this crew in or out, e.g. a full deck dismissing its last one.
        bus.OnCrewTakenToDeck += OnDeckChanged;
        bus.OnCrewRemovedFromDeck += OnDeckChanged;
    }

    //_____________________________________________________________________________________________
    void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        bus.OnCrewTakenToDeck -= OnDeckChanged;
        bus.OnCrewRemovedFromDeck -= OnDeckChanged;
    }

    //_____________________________________________________________________________________________
    void OnDeckChanged(PlayerCrew playerCrew)
    {
        UpdateUI();
    }

    //_____________________________________________________________________________________________
    /// <summary>
    /// Shows a crew by its config, with the player's progress for it when the player's crew list
    /// holds it.
    /// </summary>
    public void Fill(CrewInfo info)
    {
        if (info == null)
        {
            return;
        }

        var playerCrew = PlayerData.Instance.crewDeck.crew.Find(x => x.infoId == info.id);
        if (playerCrew != null)
        {
            Fill(playerCrew, 0);
            return;
        }

        crew = null;
        FillInfo(info);
        SetCount(0);
    }

    //_____________________________________________________________________________________________
    /// <summary>
    /// A count of 0 hides the count text; a reward of three contracts passes 3 and shows x3.
    /// </summary>
    public void Fill(PlayerCrew playerCrew, int count)
    {
        crew = playerCrew;
        SetCount(count);
        UpdateUI();
    }

    //_____________________________________________________________________________________________
    void FillInfo(CrewInfo info)
    {
        if (info == null)
        {
            return;
        }

        if (icon != null)
        {
            icon.sprite = info.icon;
        }

        if (nameTxt != null)
        {
            nameTxt.text = I2LocUtil.Get(info.locTitle);
        }
    }

    //_____________________________________________________________________________________________
    void SetCount(int count)
    {
        if (countTxt != null)
        {
            countTxt.gameObject.SetActive(count > 0);
            countTxt.text = string.Format("x{0}", count);
        }
    }

    //_____________________________________________________________________________________________
    void UpdateUI()
    {
        if (crew == null)
        {
            return;
        }

        FillInfo(crew.Info);

        if (levelTxt != null)
        {
            levelTxt.text = crew.level.ToString();
        }

        // Contracts count toward the next level; at max level the bar stays full.
        var config = CrewConfig.GetInstance();
        int needed = crew.IsAtMaxLevel ? 0 : config.ContractsForLevel(crew.level + 1);

        if (contractsTxt != null)
        {
            contractsTxt.text = crew.IsAtMaxLevel ? crew.contracts.ToString() : string.Format("{0}/{1}", crew.contracts, needed);
        }

        if (contractsProgress != null)
        {
            contractsProgress.SetProgress(needed > 0 ? (float)crew.contracts / needed : 1f);
        }

        if (lockedRoot != null)
        {
            lockedRoot.SetActive(!crew.Unlocked);
        }

        if (inDeckRoot != null)
        {
            inDeckRoot.SetActive(crew.IsInDeck);
        }

        if (deckButton != null)
        {
            deckButton.interactable = crew.Unlocked;
        }
    }

    //_____________________________________________________________________________________________
    /// <summary>
    /// Takes an unlocked crew into the deck, or dismisses it when it is already there; a full deck
    /// makes room by dismissing its last crew. The deck events refresh the displays.
    /// </summary>
    public void OnDeckBtn()
    {
        if (crew == null || !crew.Unlocked)
        {
            return;
        }

        var deck = PlayerData.Instance.crewDeck;
        if (crew.IsInDeck)
        {
            deck.DismissCrew(crew);
        }
        else
        {
            deck.TakeCrewToDeck(crew);
        }
    }
}
