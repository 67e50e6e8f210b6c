/*
 * Skill-selection screen: Start builds one tab per player skill slot (limited by the number of tab
 * objects) and one line display per configured skill line, then selects the first tab. TabSelected
 * records the current slot, finds the entry equipped in it and hands that entry to
 * OnEntrySelected. OnEntrySelected fills the detail texts and tracks, in selectedDisplay, any
 * other entry the player picks. UpdateEquipButtons reads selectedPlayerSkill, selectedDisplay and
 * equippedInCurrentSlot to show the equip button or the locked button. Equipping writes to
 * PlayerData and re-runs TabSelected so that state is rebuilt, and closing is refused while any
 * slot is empty.
 */
using I2.Loc;
using System.Collections.Generic;
using Torrobex.Game;
using UnityEngine;
using UnityEngine.UI;

public class UISkills : MonoBehaviour
{
    /// <summary>
    /// Key passed to UIMgr to open and close this screen.
    /// </summary>
    public static string uiName = "UI_v3_Skills";

    [SerializeField]
    private UIPlayerSkillDisplay[] tabs = null;

    [SerializeField]
    private RectTransform skillLinesRoot = null;

    [SerializeField]
    private UISkillLineDisplay skillLinesPrefab = null;

    [SerializeField]
    private GameObject btnSkillLocked = null;

    [SerializeField]
    private GameObject btnEquip = null;

    [SerializeField]
    private Text selectedUnlockLevel = null;

    [SerializeField]
    private Text selectedTitle = null;

    [SerializeField]
    private Text selectedDesc = null;

    [SerializeField]
    private string emptySlotPromptLoc = null;

    [SerializeField]
    private string emptySlotTitleLoc = null;

    [SerializeField]
    private string emptySlotDescLoc = null;

    /// <summary>
    /// One display per skill line config, in config order. FillSkillLines rebuilds it and
    /// TabSelected scans it to find the equipped entry.
    /// </summary>
    private readonly List<UISkillLineDisplay> lineDisplays = new List<UISkillLineDisplay>();
    /// <summary>
    /// Index of the current slot, used both for tabs and for PlayerData skills; it starts at 0.
    /// </summary>
    private int selectedPlayerSkill = 0;
    /// <summary>
    /// The entry the player picked, kept only when it is not the equipped one; null when nothing or
    /// the equipped entry is picked.
    /// </summary>
    private UISkillLineEntryDisplay selectedDisplay = null;
    /// <summary>
    /// The entry of the current slot's equipped skill, found by TabSelected; null when no line
    /// matches the slot's line info.
    /// </summary>
    private UISkillLineEntryDisplay equippedInCurrentSlot = null;

    //_____________________________________________________________________________________________
    public static void Open()
    {
        UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    private void Start()
    {
        // The lines must exist before TabSelected runs, because it looks up the equipped entry in
        // lineDisplays.
        FillTabs();
        FillSkillLines();

        if (tabs.Length > 0)
        {
            TabSelected(0);
        }
    }

    //_____________________________________________________________________________________________
    void FillTabs()
    {
        var config = SkillLinesConfig.GetInstance();
        if (config == null)
        {
            return;
        }

        // The loop is bounded by both slotsCount and tabs.Length. For example, with 4 slots and 3
        // tabs only tabs 0 to 2 are filled; with 2 slots and 3 tabs the last tab is never filled.
        for (var i = 0; i < config.slotsCount; ++i)
        {
            if (i >= tabs.Length)
            {
                break;
            }

            tabs[i].Fill(i);
        }
    }

    //_____________________________________________________________________________________________
    void FillSkillLines()
    {
        if (skillLinesPrefab == null)
        {
            return;
        }

        if (skillLinesRoot == null)
        {
            return;
        }

        var config = SkillLinesConfig.GetInstance();
        if (config == null)
        {
            return;
        }

        // The template is hidden so it never shows itself; each clone is activated one by one
        // below.
        skillLinesPrefab.gameObject.SetActive(false);
        // Old clones are destroyed and the list is cleared together, so lineDisplays always
        // matches what is under the root.
        Util.DestroyAllChildrenClones(skillLinesRoot.gameObject);
        lineDisplays.Clear();


        for (var i = 0; i < config.configs.Count; ++i)
        {
            var lineDisplay = Instantiate<UISkillLineDisplay>(skillLinesPrefab);
            lineDisplay.Fill(config.configs[i]);
            lineDisplay.transform.SetParent(skillLinesRoot, false);
            lineDisplay.gameObject.SetActive(true);
            // Suffixes are 1-based: the first clone gets "(1)".
            lineDisplay.gameObject.name = lineDisplay.gameObject.name + "(" + (i + 1) + ")";
            lineDisplays.Add(lineDisplay);
        }
    }

    //_____________________________________________________________________________________________
    public void TabSelected(int idx)
    {
        selectedPlayerSkill = idx;

        for (var i = 0; i < tabs.Length; ++i)
        {
            tabs[i].SetHighlight(selectedPlayerSkill == i);
        }

        // Reset before the scan, so a slot whose line matches no display leaves this null, and the
        // details then show the empty-slot texts.
        equippedInCurrentSlot  = null;
        var skill = PlayerData.Instance.skills.skills[selectedPlayerSkill];
        foreach (var line in lineDisplays)
        {
            line.UpdateSelected(skill);

            if (line.Info == skill.LineInfo)
            {
                // The slot's selectedSkill is used as an index into that line's entry displays.
                equippedInCurrentSlot = line.displays[skill.selectedSkill];
            }
        }

        // Cleared so OnEntrySelected has no earlier pick to un-highlight and starts fresh from the
        // equipped entry.
        selectedDisplay = null;
        OnEntrySelected(equippedInCurrentSlot);
    }

    //_____________________________________________________________________________________________
    public void OnEntrySelected(UISkillLineEntryDisplay display)
    {
        if (selectedUnlockLevel != null)
        {
            // A null display stands for an empty slot: blank unlock level and the empty-slot title
            // and description keys.
            selectedUnlockLevel.text = (display == null) ? string.Empty : 
                display.Entry.unlockLevel.ToString();
        }

        if (selectedTitle != null)
        {
            var loc = (display == null) ? emptySlotTitleLoc : display.Entry.config.titleLoc;
            selectedTitle.text = I2LocUtil.Get(loc);
        }

        if (selectedDesc != null)
        {
            var loc = (display == null) ? emptySlotDescLoc : display.Entry.config.descriptionLoc;
            selectedDesc.text = I2LocUtil.Get(loc);
        }

        // Restores the previous pick's look: its first flag is true only when that entry is the
        // one equipped.
        if (selectedDisplay != null)
        {
            selectedDisplay.UpdateSelected(selectedDisplay == equippedInCurrentSlot, false);
        }

        selectedDisplay = null;

        if (display != null)
        {
            // Picking the equipped entry leaves selectedDisplay null, which hides the equip button
            // in UpdateEquipButtons.
            if (display != equippedInCurrentSlot)
            {
                display.UpdateSelected(false, true);
                selectedDisplay = display;
            }
        }

        UpdateEquipButtons();
    }

    //_____________________________________________________________________________________________
    public void UpdateEquipButtons()
    {
        if (btnEquip != null)
        {
            // Equip shows only for a pick that is unlocked and not already equipped.
            btnEquip.SetActive(selectedDisplay != null &&
                selectedDisplay != equippedInCurrentSlot &&
                selectedDisplay.Entry.IsUnlocked);
        }

        if (btnSkillLocked != null)
        {
            // Locked shows when the equipped entry is locked, or when a different pick is locked.
            btnSkillLocked.SetActive((equippedInCurrentSlot != null && !equippedInCurrentSlot.Entry.IsUnlocked) ||
                (selectedDisplay != null && selectedDisplay != equippedInCurrentSlot && !selectedDisplay.Entry.IsUnlocked));
        }
    }

    //_____________________________________________________________________________________________
    public void OnEquipBtn()
    {
        if (selectedDisplay == null)
        {
            return;
        }

        PlayerData.Instance.skills.EquipSkill(selectedPlayerSkill, selectedDisplay.LineId, selectedDisplay.Num);
        // Re-running TabSelected moves equippedInCurrentSlot to the newly equipped entry and
        // clears the pick, so the equip button hides again.
        TabSelected(selectedPlayerSkill);
    }

    //_____________________________________________________________________________________________
    public void OnCloseBtn()
    {
        // While any slot is empty, a message box is shown instead and this screen stays open.
        if (PlayerData.Instance.skills.HasEmptySlots())
        {
            UIMsgBoxOK.Open(I2LocUtil.Get(emptySlotPromptLoc), null);
            return;
        }

        UIMgr.Close(uiName);
    }
}
