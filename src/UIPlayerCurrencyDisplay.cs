using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's amount of one currency in the top bar. Each display registers its flying target,
/// so flying currency icons know where to land for that currency type.
/// </summary>
public class UIPlayerCurrencyDisplay : MonoBehaviour
{
    /// <summary>
    /// One target per currency type; a display registered later for the same type replaces the
    /// earlier one.
    /// </summary>
    public static Dictionary<CcyType, CurrencyFlyingTarget> visualTargets = new Dictionary<CcyType, CurrencyFlyingTarget>();

    [SerializeField]
    CcyType type = CcyType.Coins;

    [SerializeField]
    Text amountTxt = null;

    [SerializeField]
    CurrencyFlyingTarget target = null;

    //_____________________________________________________________________________________________
    void Awake()
    {
        if (target != null)
        {
            visualTargets[type] = target;
        }
    }

    //_____________________________________________________________________________________________
    void OnDestroy()
    {
        CurrencyFlyingTarget registered;
        if (visualTargets.TryGetValue(type, out registered) && registered == target)
        {
            visualTargets.Remove(type);
        }
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        StartCoroutine(UpdateCR());
    }

    //_____________________________________________________________________________________________
    IEnumerator UpdateCR()
    {
        while (true)
        {
            var playerData = PlayerData.Instance;
            if (playerData != null && amountTxt != null)
            {
                amountTxt.text = playerData.currency.GetAmount(type).ToString();
            }

            // Realtime poll so the amount keeps updating when timeScale is zero.
            yield return new WaitForSecondsRealtime(0.25f);
        }
    }
}
