using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill button of the in-game overlay: the skill's icon, its cooldown and ready charges, and a
/// locked look while the player's slot is not unlocked.
/// </summary>
public class UIIngameSkillDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    UIProgressBar cooldown = null;

    [SerializeField]
    Text chargesTxt = null;

    [SerializeField]
    GameObject lockedRoot = null;

    private Button button = null;
    private IngameSkill skill = null;
    private PlayerSkill playerSkill = null;

    public PlayerSkill PlayerSkill
    {
        get { return playerSkill; }
    }

    //_____________________________________________________________________________________________
    void Awake()
    {
        button = GetComponent<Button>();
    }

    //_____________________________________________________________________________________________
    public void Fill(IngameSkill ingameSkill, PlayerSkill slotSkill)
    {
        skill = ingameSkill;
        playerSkill = slotSkill;

        if (icon != null && skill != null && skill.Config != null)
        {
            icon.sprite = skill.Config.icon;
        }

        UpdateUI();
    }

    //_____________________________________________________________________________________________
    void Update()
    {
        UpdateUI();
    }

    //_____________________________________________________________________________________________
    void UpdateUI()
    {
        if (skill == null || playerSkill == null)
        {
            return;
        }

        bool unlocked = playerSkill.IsUnlocked;

        if (lockedRoot != null)
        {
            lockedRoot.SetActive(!unlocked);
        }

        if (cooldown != null)
        {
            // Progress is the cooldown left, so the bar empties as the next charge comes back.
            cooldown.SetProgress(skill.Progress);
        }

        if (chargesTxt != null)
        {
            chargesTxt.text = skill.AvailableChargesCount.ToString();
        }

        if (button != null)
        {
            button.interactable = unlocked && skill.IsChargeAvailable;
        }
    }
}
