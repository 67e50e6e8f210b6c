using System;
using System.Globalization;
using Torrobex.API;
using Torrobex.Game;
using UnityEngine;

/// <summary>
/// The player's whole record. Every record below is serialized with it into one JSON string, which
/// is kept in SecurePrefs and is also what the cloud save stores (FakePlayerData reads the same
/// form).
/// </summary>
[Serializable]
public class PlayerData : ISerializationCallbackReceiver
{
	const string profileName = "player";
	const string dataKey = "data";

	static PlayerData instance;

	/// <summary>
	/// Stays false until Load has run, so a fresh record made before loading never overwrites the
	/// stored one and the cloud waits for it.
	/// </summary>
	public static bool isSaveEnabled;

	/// <summary>
	/// Created on first use with the defaults of a new player, filled from the store when it holds
	/// a record, so what runs before Load (analytics' session start) sees the saved one; Load then
	/// reads it again.
	/// </summary>
	public static PlayerData Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PlayerData();
				instance.ReadStored();
			}
			return instance;
		}
	}

	/// <summary>
	/// True once the record has been loaded.
	/// </summary>
	public static bool Exists()
	{
		return instance != null && instance.isLoaded;
	}

	bool isLoaded;

	/// <summary>
	/// JsonUtility does not store DateTime, so each time travels through its string, written and
	/// parsed in the invariant culture.
	/// </summary>
	[NonSerialized] public DateTime lastSaveTime;
	public string lastSaveTimeStr;
	public string lastSyncTimeStr = string.Empty;
	[NonSerialized] public DateTime lastAnalyticsReport;
	public string lastAnalyticsReportStr;
	/// <summary>
	/// Set when the app goes to the background; only meaningful within one session.
	/// </summary>
	[NonSerialized] public DateTime lastPauseTime;

	public bool loginPromptSeen;
	/// <summary>
	/// Offline seconds gathered for the captain's log.
	/// </summary>
	public int captainsLogSeconds;

	public PlayerFeature unlockedFeatures;
	public PlayerFeature visibleFeatures;

	public PlayerXp xp = new PlayerXp();
	public PlayerCurrency currency = new PlayerCurrency();
	public PlayerStats stats = new PlayerStats();
	public PlayerPendingRewards pendingRewards = new PlayerPendingRewards();
	public PlayerParts parts = new PlayerParts();
	public PlayerShip ship = new PlayerShip();
	public PlayerChests chests = new PlayerChests();
	public PlayerPrestige prestiges = new PlayerPrestige();
	public PlayerStore store = new PlayerStore();
	public PlayerMermando mermando = new PlayerMermando();
	public PlayerMods mods = new PlayerMods();
	public PlayerCrewDeck crewDeck = new PlayerCrewDeck();
	public PlayerQuests quests = new PlayerQuests();
	public PlayerSkills skills = new PlayerSkills();
	public PlayerConsumables consumables = new PlayerConsumables();

	//_____________________________________________________________________________________________
	/// <summary>
	/// Reads the stored record. Without one this is a new player, who keeps the defaults and gets
	/// the start currency. Saving is allowed from here on, and PlayerDataLoaded is raised before
	/// anything is saved, so listeners still see the previous save time.
	/// </summary>
	public void Load()
	{
		if (!ReadStored())
		{
			Price startCurrency = GlobalConfig.GetInstance().startCurrency;
			if (startCurrency != null)
			{
				foreach (CcyAmount amount in startCurrency.Amounts)
				{
					currency.Add(amount.type, amount.amount);
				}
			}
		}

		isLoaded = true;
		isSaveEnabled = true;

		EventBus bus = EventBus.Instance;
		if (bus != null)
		{
			bus.PlayerDataLoaded();
		}
	}

	/// <summary>
	/// Fills this record from the one in SecurePrefs; false when none is stored.
	/// </summary>
	bool ReadStored()
	{
		string json = SecurePrefs.Get<string>(profileName, dataKey);
		if (string.IsNullOrEmpty(json))
		{
			return false;
		}
		JsonUtility.FromJsonOverwrite(json, this);
		return true;
	}

	/// <summary>
	/// Stamps the save time and writes the whole record to SecurePrefs.
	/// </summary>
	public void Save()
	{
		if (!isSaveEnabled)
		{
			return;
		}

		lastSaveTime = TimeMgr.Now;
		SecurePrefs.Set(profileName, dataKey, ToJson());
	}

	public string ToJson()
	{
		return JsonUtility.ToJson(this);
	}

	/// <summary>
	/// Takes the record from a cloud save; the caller saves it afterwards.
	/// </summary>
	public void LoadCloud(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return;
		}
		JsonUtility.FromJsonOverwrite(json, this);
	}

	/// <summary>
	/// Takes the record from a cheat save slot and stores it, so the reload reads it. An empty
	/// slot changes nothing.
	/// </summary>
	public void LoadCheat(int saveNum)
	{
		string json = SaveMgr.CheatLoad(saveNum);
		if (string.IsNullOrEmpty(json))
		{
			return;
		}
		JsonUtility.FromJsonOverwrite(json, this);
		SecurePrefs.Set(profileName, dataKey, json);
	}

	//_____________________________________________________________________________________________
	public int GetCurrentGameLevel()
	{
		return stats.GetStat(StatType.LevelReached, StatScope.Adventure);
	}

	/// <summary>
	/// True while this adventure is at or past the furthest level ever reached.
	/// </summary>
	public bool IsCurrentLevelFirstTime()
	{
		return stats.GetStat(StatType.LevelReached, StatScope.Adventure) >= stats.GetStat(StatType.LevelReached, StatScope.Global);
	}

	//_____________________________________________________________________________________________
	public bool IsFeatureUnlocked(PlayerFeature feature)
	{
		return (unlockedFeatures & feature) == feature;
	}

	public bool IsFeatureVisible(PlayerFeature feature)
	{
		return (visibleFeatures & feature) == feature;
	}

	public void UnlockFeature(PlayerFeature feature)
	{
		unlockedFeatures |= feature;
		FeatureChanged(feature);
	}

	public void ShowFeature(PlayerFeature feature)
	{
		visibleFeatures |= feature;
		FeatureChanged(feature);
	}

	void FeatureChanged(PlayerFeature feature)
	{
		EventBus bus = EventBus.Instance;
		if (bus != null)
		{
			bus.FeatureLockChanged(feature, IsFeatureUnlocked(feature), IsFeatureVisible(feature));
		}
	}

	//_____________________________________________________________________________________________
	/// <summary>
	/// A null price costs nothing.
	/// </summary>
	public bool CanAfford(Price price)
	{
		if (price == null)
		{
			return true;
		}
		foreach (CcyAmount amount in price.Amounts)
		{
			if (amount.amount > currency.GetAmount(amount.type))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Takes the price and then calls onPaid. When the player cannot afford it nothing is taken,
	/// onPaid is not called, and with notEnoughPrompt the shop prompt opens.
	/// </summary>
	public void TryPay(Price price, Action onPaid, bool notEnoughPrompt = false)
	{
		if (!CanAfford(price))
		{
			if (notEnoughPrompt)
			{
				UINotEnough.Open();
			}
			return;
		}

		if (price != null)
		{
			foreach (CcyAmount amount in price.Amounts)
			{
				currency.Add(amount.type, -amount.amount);
			}

			EventBus bus = EventBus.Instance;
			if (bus != null)
			{
				bus.CurrencySpent(price);
			}
		}

		if (onPaid != null)
		{
			onPaid();
		}
	}

	/// <summary>
	/// A zero position lets the flying currency start at the ship.
	/// </summary>
	public void GiveCurrency(Price price, Vector3 position = default(Vector3), StoreItemInfo storeItemInfo = null)
	{
		if (price == null)
		{
			return;
		}
		foreach (CcyAmount amount in price.Amounts)
		{
			currency.Add(amount.type, amount.amount);
		}

		EventBus bus = EventBus.Instance;
		if (bus != null)
		{
			bus.CurrencyGiven(price, position, storeItemInfo);
		}
	}

	/// <summary>
	/// Gives every part of the reward. With pending set, its currency is held in pendingRewards
	/// until the next prestige (which scales it); the rest is given at once.
	/// </summary>
	public void GiveReward(Reward reward, Vector3 position = default(Vector3), bool pending = false)
	{
		if (reward == null)
		{
			return;
		}

		if (!reward.NoCcy)
		{
			if (pending)
			{
				Reward pendingReward = new Reward() { currency = reward.currency };
				pendingRewards.rewards.Add(pendingReward);

				EventBus bus = EventBus.Instance;
				if (bus != null)
				{
					bus.PendingRewardAdded(pendingReward, position);
				}
			}
			else
			{
				GiveCurrency(reward.currency, position, null);
			}
		}

		if (!reward.NoPart)
		{
			parts.Add(reward.part);
		}

		if (!reward.NoContracts)
		{
			foreach (string crewId in reward.contracts)
			{
				crewDeck.AddContract(crewId);
			}
		}

		if (!reward.NoConsumables)
		{
			foreach (string consumableId in reward.consumables)
			{
				consumables.AddToInventory(consumableId);
			}
		}
	}

	//_____________________________________________________________________________________________
	public void OnBeforeSerialize()
	{
		lastSaveTimeStr = lastSaveTime.ToString(CultureInfo.InvariantCulture);
		lastAnalyticsReportStr = lastAnalyticsReport.ToString(CultureInfo.InvariantCulture);
	}

	public void OnAfterDeserialize()
	{
		DateTime.TryParse(lastSaveTimeStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastSaveTime);
		DateTime.TryParse(lastAnalyticsReportStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastAnalyticsReport);
	}
}
