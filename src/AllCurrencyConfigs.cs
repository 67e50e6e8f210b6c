/*
 * Asset holding display data for each currency and for the contract and watch-ad
 * pseudo-currencies. GetInstance loads it from Resources once and caches it in a static field.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/AllCurrencyConfigs", menuName = "Holy Ship Configs/Global Currency Config")]
public class AllCurrencyConfigs : ScriptableObject
{
	public List<CurrencyConfig> configs;
	
	[Header("Fake Contract Currency")]
	public Sprite contractIcon;
	public string contractLoc;
	
	[Header("Fake Watch Ad Currency")]
	public Sprite watchAdIcon;
	public string watchAdLoc;

    public Texture xpFlyingCurrency;

    private static AllCurrencyConfigs instance;

	public static AllCurrencyConfigs GetInstance()
	{
		return instance ?? (instance = Resources.Load<AllCurrencyConfigs>("Data/Common/AllCurrencyConfigs"));
	}

	public CurrencyConfig GetConfig(CcyType type)
	{
		// Returns the first entry with that type, or null when none matches.
		return configs.Find(x => x.type == type);
	}
}
