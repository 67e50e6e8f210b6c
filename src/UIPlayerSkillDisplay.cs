/*
 * Fill stores only a slot index. Each refresh then looks that slot up again in
 * PlayerData.Instance.skills.skills, so the tab always draws the skill currently equipped there.
 * While enabled, the tab listens to the event bus and redraws on any rune equip; OnDisable removes
 * the handler again. A tap finds the UISkills screen above the tab and passes it the slot index,
 * while the highlight is set only by whoever calls SetHighlight.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab for one of the player's skill slots, showing the skill equipped in it; tapping it selects
/// the slot on the skills screen.
/// </summary>
public class UIPlayerSkillDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text titleTxt = null;

    [SerializeField]
    GameObject highlightRoot = null;

    [SerializeField]
    GameObject emptyRoot = null;

    /// <summary>
    /// Index into the player's skill list; it is 0 until Fill sets it.
    /// </summary>
    private int slot = 0;

    //_____________________________________________________________________________________________
    void OnEnable()
    {
        var bus = EventBus.Instance;
        // With no bus the tab is not subscribed, and it redraws only when Fill is called.
        if (bus == null) return;

        bus.OnSkillRuneEquipped += OnSkillRuneEquipped;
    }

    //_____________________________________________________________________________________________
    void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null) return;

        bus.OnSkillRuneEquipped -= OnSkillRuneEquipped;
    }

    //_____________________________________________________________________________________________
    public void Fill(int slotNum)
    {
        slot = slotNum;
        UpdateUI();
    }

    //_____________________________________________________________________________________________
    public void SetHighlight(bool highlight)
    {
        if (highlightRoot != null)
        {
            highlightRoot.SetActive(highlight);
        }
    }

    //_____________________________________________________________________________________________
    void UpdateUI()
    {
        var skills = PlayerData.Instance.skills.skills;
        // A slot past the player's list shows as empty.
        var skill = slot < skills.Count ? skills[slot].Info : null;

        if (emptyRoot != null)
        {
            emptyRoot.SetActive(skill == null);
        }

        if (icon != null)
        {
            icon.gameObject.SetActive(skill != null);
            if (skill != null)
            {
                icon.sprite = skill.icon;
            }
        }

        if (titleTxt != null)
        {
            // An empty slot clears the title, so the previous skill's name does not linger.
            titleTxt.text = skill == null ? string.Empty : I2LocUtil.Get(skill.titleLoc);
        }
    }

    //_____________________________________________________________________________________________
    /// <summary>
    /// Equipping into one slot can swap another slot's line, so every tab refreshes.
    /// </summary>
    void OnSkillRuneEquipped(int slotNum, string lineId, int skillNum)
    {
        UpdateUI();
    }

    //_____________________________________________________________________________________________
    public void OnClick()
    {
        // Searches upward from this tab; with no UISkills above it, the tap does nothing.
        var skillsUI = GetComponentInParent<UISkills>();
        if (skillsUI != null)
        {
            skillsUI.TabSelected(slot);
        }
    }
}
