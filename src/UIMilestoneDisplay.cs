/*
 * Shows one prestige milestone. Fill stores the milestone's info, switches between the received
 * and not-received views, and marks the milestone seen; UpdateUI then writes the level label and
 * multiplier into the texts of both views.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UIMilestoneDisplay : MonoBehaviour
{
	[SerializeField]
	private Text txtLevel;
    [SerializeField]
    private Text txtLevelDisabled;
    [SerializeField]
	private Text multiplier;
    [SerializeField]
	private Text multiplierDisabled;
	[SerializeField]
	private GameObject enabledRoot;
	[SerializeField]
	private GameObject disabledRoot;

	private PrestigeConfig.Milestone milestone;

	public void Fill(PlayerPrestige.MilestoneInstance milestoneInstance)
	{
		milestone = milestoneInstance.Info;
		// With no Info the method returns before marking the milestone seen, and the views stay
		// unchanged.
		if (milestone == null)
			return;

		if (enabledRoot != null)
		{
			enabledRoot.SetActive(milestoneInstance.receivedByPlayer);
		}

		if (disabledRoot != null)
		{
			disabledRoot.SetActive(!milestoneInstance.receivedByPlayer);
		}

		// Marked seen as soon as it is displayed, whether or not it was received.
		milestoneInstance.seenByPlayer = true;

        UpdateUI();
    }

	public void UpdateUI()
	{
		// Does nothing until a Fill with valid info has run.
		if (milestone == null)
			return;

		// The level is shown one-based: a milestone with level 0 is labelled with 1.
		var strLevel = I2LocUtil.GetParam(PrestigeConfig.GetInstance().prestigeLevelLoc, milestone.level + 1);
        var strMultiplier = string.Format("{0}", milestone.multiplier);

        if(txtLevel != null)
        {
            txtLevel.text = strLevel;
        }

        if (txtLevelDisabled != null)
        {
            txtLevelDisabled.text = strLevel;
        }

        if (multiplier != null)
        {
            multiplier.text = strMultiplier;
        }

        if (multiplierDisabled != null)
        {
            multiplierDisabled.text = strMultiplier;
        }
    }
}
