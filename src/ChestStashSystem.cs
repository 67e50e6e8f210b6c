/*
 * Updates the player's chests every half second of real time, ignoring time scale, and stops for
 * good once player data is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChestStashSystem : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(UpdateCR());
    }

    IEnumerator UpdateCR()
    {
        while (true)
        {
            PlayerData playerData = PlayerData.Instance;
            if (playerData == null)
                yield break;

            playerData.chests.Update();

            yield return new WaitForSecondsRealtime(0.5f);
        }
    }
}
