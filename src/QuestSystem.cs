/*
 * Updates the player's quests every quarter second of unscaled real time, and stops for good once
 * PlayerData.Instance is null.
 */
using UnityEngine;
using System.Collections;

public class QuestSystem : MonoBehaviour
{
	void Start()
    {
		StartCoroutine(UpdateCR());
	}

	IEnumerator UpdateCR()
	{
		while (true)
		{
			var data = PlayerData.Instance;
			if (data == null)
				yield break;

			data.quests.Update();

			yield return new WaitForSecondsRealtime(0.25f);
		}
	}
}
