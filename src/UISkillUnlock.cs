using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces a newly unlocked skill with its icon, title and description; the skill is handed over
/// statically before the screen opens.
/// </summary>
public class UISkillUnlock : MonoBehaviour
{
    public static string uiName = "UISkillUnlock";

    static SkillConfig skill = null;

    [SerializeField]
    Image icon = null;

    [SerializeField]
    Text titleTxt = null;

    [SerializeField]
    Text descTxt = null;

    //_____________________________________________________________________________________________
    public static Canvas Open(SkillConfig unlockedSkill)
    {
        skill = unlockedSkill;
        return Torrobex.Game.UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        if (skill == null) return;

        // Shown once: the pending skill toast is cleared when it opens.
        var skills = PlayerData.Instance.skills;
        if (skills.skillToShowOnFadeIn == skill.id)
        {
            skills.skillToShowOnFadeIn = null;
        }

        if (icon != null)
        {
            icon.sprite = skill.icon;
        }

        if (titleTxt != null)
        {
            titleTxt.text = I2LocUtil.Get(skill.titleLoc);
        }

        if (descTxt != null)
        {
            descTxt.text = I2LocUtil.Get(skill.descriptionLoc);
        }
    }

    //_____________________________________________________________________________________________
    public void OnCloseBtn()
    {
        Torrobex.Game.UIMgr.Close(uiName);
    }
}
