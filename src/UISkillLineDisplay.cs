using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skill line on the skills screen: its title and icon, and one entry display per skill of the
/// line, in the line's order.
/// </summary>
public class UISkillLineDisplay : MonoBehaviour
{
    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text titleTxt = null;

    [SerializeField]
    RectTransform entriesRoot = null;

    [SerializeField]
    UISkillLineEntryDisplay entryPrefab = null;

    /// <summary>
    /// Indexed like the line's entries, so a slot's selected skill number picks its display.
    /// </summary>
    public readonly List<UISkillLineEntryDisplay> displays = new List<UISkillLineEntryDisplay>();

    private SkillLineInfo info = null;

    public SkillLineInfo Info
    {
        get { return info; }
    }

    //_____________________________________________________________________________________________
    public void Fill(SkillLineInfo lineInfo)
    {
        info = lineInfo;
        if (info == null)
        {
            return;
        }

        if (icon != null)
        {
            icon.sprite = info.icon;
        }

        if (titleTxt != null)
        {
            // The line title is shown as stored, not looked up through localization.
            titleTxt.text = info.title;
        }

        if (entriesRoot == null) return;
        if (entryPrefab == null) return;

        entryPrefab.gameObject.SetActive(false);
        Torrobex.Game.Util.DestroyAllChildrenClones(entriesRoot.gameObject);
        displays.Clear();

        for (var i = 0; i < info.entries.Count; ++i)
        {
            var entry = Instantiate<UISkillLineEntryDisplay>(entryPrefab);
            entry.transform.SetParent(entriesRoot, false);
            entry.gameObject.SetActive(true);
            entry.Fill(info, i);
            displays.Add(entry);
        }
    }

    //_____________________________________________________________________________________________
    /// <summary>
    /// Marks the entry equipped in the given player slot, when that slot holds this line; every
    /// other entry shows as neither equipped nor selected.
    /// </summary>
    public void UpdateSelected(PlayerSkill skill)
    {
        bool isThisLine = skill != null && skill.LineInfo == info;

        for (var i = 0; i < displays.Count; ++i)
        {
            displays[i].UpdateSelected(isThisLine && skill.selectedSkill == i, false);
        }
    }
}
