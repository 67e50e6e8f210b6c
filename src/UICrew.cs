/*
 * Open has UIMgr make the screen under uiName. Start then builds one UICrewDisplay per entry in
 * the player's crew list, cloned from the inactive template crewPrefab, and shows how full the
 * deck is. While enabled, the screen listens to deck events and refreshes only the count, since
 * each display listens for itself. OnCloseBtn closes the screen through UIMgr under the same name.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Crew screen: every crew the player can have, with level and contracts, and how full the deck
/// is. Opening it marks all crew as seen.
/// </summary>
public class UICrew : MonoBehaviour
{
    /// <summary>
    /// UIMgr looks the view up in UIListConfig by this name and finds the screen by it to close it,
    /// so it must match the config entry.
    /// </summary>
    public static string uiName = "UICrew";

    [SerializeField]
    RectTransform crewRoot = null;

    [SerializeField]
    UICrewDisplay crewPrefab = null;

    [SerializeField]
    Text deckCountTxt = null;

    //_____________________________________________________________________________________________
    public static void Open()
    {
        Torrobex.Game.UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void OnEnable()
    {
        var bus = EventBus.Instance;
        // Without an EventBus no deck event is heard, and the count stays as Start set it.
        if (bus == null) return;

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
    void Start()
    {
        // Start runs once per instance, and each Open makes a new instance, so the list is built
        // fresh on each open.
        PopulateList();
        UpdateDeckCount();
    }

    //_____________________________________________________________________________________________
    void PopulateList()
    {
        if (crewRoot == null) return;
        if (crewPrefab == null) return;

        var playerData = PlayerData.Instance;
        if (playerData == null) return;

        // The template stays a child of crewRoot, so it is hidden, and only the "(Clone)" children
        // that Instantiate made are destroyed before rebuilding.
        crewPrefab.gameObject.SetActive(false);
        Torrobex.Game.Util.DestroyAllChildrenClones(crewRoot.gameObject);

        foreach (var crew in playerData.crewDeck.crew)
        {
            var display = Instantiate(crewPrefab);
            display.gameObject.SetActive(true);
            display.transform.SetParent(crewRoot, false);
            // A count of 0 hides the display's count text.
            display.Fill(crew, 0);

            // Every crew listed counts as seen, which clears the crew button's alert.
            crew.seenByPlayer = true;
        }
    }

    //_____________________________________________________________________________________________
    void OnDeckChanged(PlayerCrew playerCrew)
    {
        UpdateDeckCount();
    }

    //_____________________________________________________________________________________________
    void UpdateDeckCount()
    {
        if (deckCountTxt == null) return;

        var deck = PlayerData.Instance.crewDeck;
        // Three crew in a deck of size five shows "3/5".
        deckCountTxt.text = string.Format("{0}/{1}", deck.currentDeck.Count, CrewConfig.GetInstance().crewDeckSize);
    }

    //_____________________________________________________________________________________________
    public void OnCloseBtn()
    {
        // Only the topmost open screen of this name is closed.
        Torrobex.Game.UIMgr.Close(uiName);
    }
}
