/*
 * Store reward asset loaded once from Resources and cached. Rewards are either fixed, stored
 * directly, or scaled currency computed from a base amount and the player's current level at the
 * moment of access. Both kinds expose an id and a reward through one interface, so GetReward can
 * return either.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/StoreRewardsConfig", menuName = "Holy Ship Configs/Store Rewards Config")]
public class StoreRewardsConfig : ScriptableObject {
	private static StoreRewardsConfig instance;
    public static StoreRewardsConfig GetInstance() {
        return instance ?? (instance = Resources.Load<StoreRewardsConfig>("Data/Common/StoreRewardsConfig"));
    }

    public interface IStoreReward {
        string ID { get; }
        Reward Reward { get; }
    }

    [System.Serializable]
    public class StoreReward : IStoreReward {
        public string id;
        public Reward reward;

        public string ID {
            get { return id; }
        }

        public Reward Reward {
            get { return reward; }
        }
    }

    [System.Serializable]
    public class ScaledCurrency : IStoreReward {
        public string id;
        public CcyType type;
        public int baseAmount;

        public string ID {
            get { return id; }
        }

        public Reward Reward {
            get {
                Reward reward = new Reward();
                // Needs PlayerData.Instance; the level is passed one-based, the loot value is
                // floored, and a new Reward is built on every read.
                int amountToAdd = (int)Math.Floor(Progression.StoreCoinsLoot(baseAmount, PlayerData.Instance.GetCurrentGameLevel() + 1));
                reward.currency.Add(type, amountToAdd);
                return reward;
            }
        }

        public string Title {
            get {
                Reward reward = Reward;
                string title = string.Empty;
                // Amounts of zero are skipped, and the rest are joined with no separator between
                // them.
                foreach (CcyAmount ccy in reward.currency.Amounts) {
                    CurrencyConfig ccyConfig = AllCurrencyConfigs.GetInstance().GetConfig(type);
                    if (ccy.amount == 0)
                        continue;
                    title += string.Format("{0} {1}", HSUtil.BigDoubleToStr(ccy.amount), I2LocUtil.Get(ccyConfig.nameLoc));
                }
                return title;
            }
        }
    }

    public List<ScaledCurrency> scaleCurrencies;
    public List<StoreReward> storeRewards;

    public IStoreReward GetReward(string id)
    {
        // Fixed rewards are searched first, so an id in both lists resolves to the fixed one; an
        // unknown id returns null.
        IStoreReward result = storeRewards.FirstOrDefault(x => x.ID == id);
        if (result == null)
            result = scaleCurrencies.FirstOrDefault(x => x.ID == id);
        return result;
    }
}
