using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skill of a skill line: its icon, or the locked icon with the level that unlocks it, and
/// whether it is equipped in the shown slot or picked by the player.
/// </summary>
public class UISkillLineEntryDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text unlockLevelTxt = null;

    [SerializeField]
    GameObject lockedRoot = null;

    [SerializeField]
    GameObject equippedRoot = null;

    [SerializeField]
    GameObject selectedRoot = null;

    private SkillLineInfo line = null;
    private int num = 0;

    public SkillLineInfo.Entry Entry
    {
        get { return line == null ? null : line.entries[num]; }
    }

    public string LineId
    {
        get { return line == null ? null : line.id; }
    }

    /// <summary>
    /// The entry's index in its line, as stored in a player slot's selected skill.
    /// </summary>
    public int Num
    {
        get { return num; }
    }

    //_____________________________________________________________________________________________
    public void Fill(SkillLineInfo lineInfo, int entryNum)
    {
        line = lineInfo;
        num = entryNum;

        var entry = Entry;
        if (entry == null || entry.config == null)
        {
            return;
        }

        bool unlocked = entry.IsUnlocked;

        if (icon != null)
        {
            icon.sprite = unlocked ? entry.config.icon : entry.config.lockedIcon;
        }

        if (unlockLevelTxt != null)
        {
            unlockLevelTxt.gameObject.SetActive(!unlocked);
            unlockLevelTxt.text = entry.unlockLevel.ToString();
        }

        if (lockedRoot != null)
        {
            lockedRoot.SetActive(!unlocked);
        }
    }

    //_____________________________________________________________________________________________
    public void UpdateSelected(bool equipped, bool selected)
    {
        if (equippedRoot != null)
        {
            equippedRoot.SetActive(equipped);
        }

        if (selectedRoot != null)
        {
            selectedRoot.SetActive(selected);
        }
    }

    //_____________________________________________________________________________________________
    public void OnClick()
    {
        var skillsUI = GetComponentInParent<UISkills>();
        if (skillsUI != null)
        {
            skillsUI.OnEntrySelected(this);
        }
    }
}
