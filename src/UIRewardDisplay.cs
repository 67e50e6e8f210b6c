/*
 * Draws a reward as a price row for its currencies, one crew card per distinct contract id and one
 * card per distinct consumable id, each card with its count. Fill also computes ContentCount, the
 * number of separate things the reward contains. Prefabs are hidden templates, and each root is
 * hidden when the reward has nothing of that kind.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIRewardDisplay : MonoBehaviour
{
    [SerializeField] private UIPriceDisplay priceDisplay;
    [SerializeField] private RectTransform contractsRoot;
    [SerializeField] private UICrewDisplay crewDisplayPrefab;
    [SerializeField] private RectTransform consumablesRoot;
    [SerializeField] private UIConsumableInfoDisplay consumablePrefab;

    int contentCount = 0;
    /// <summary>
    /// Counts one per currency with a positive amount and one per consumable entry, while all
    /// contracts together count as one. Example: gold 100 and gems 0, consumables [a, a, b] and
    /// contracts [x, y] give 1 + 3 + 1 = 5.
    /// </summary>
    public int ContentCount { get { return contentCount; } }

    public void Fill(Reward reward)
    {
        if (reward == null) return;

        contentCount = 0;

        if (reward.currency != null)
        {
            foreach (var amount in reward.currency.Amounts)
            {
                if (amount.amount > 0)
                {
                    contentCount++;
                }
            }
        } 

        if(reward.consumables != null)
        {
            contentCount += reward.consumables.Count;
        }

        if (reward.contracts != null)
        {
            contentCount += reward.contracts.Count > 0 ? 1 : 0;
        }

        if (priceDisplay != null)
        {
            priceDisplay.gameObject.SetActive(!reward.NoCcy);
            // The check flag is false, so a reward's currency never disables a button as an
            // unaffordable price would.
            priceDisplay.Fill(reward.currency , false);
        }

        if (crewDisplayPrefab != null)
        {
            crewDisplayPrefab.gameObject.SetActive(false);
            if (contractsRoot != null)
            {
                // Grouping by id merges duplicates: contracts [x, x, y] give two cards, x with 2
                // and y with 1. A null list gives none.
                var groups = (reward.contracts ?? Enumerable.Empty<string>()).GroupBy(x => x).ToList();

                foreach (var group in groups)
                {
                    var count = group.Count();
                    var crewId = group.Key;

                    var display = Instantiate(crewDisplayPrefab);
                    display.gameObject.SetActive(true);

                    // The card is filled with the player's crew entry whose infoId equals the
                    // contract id.
                    display.Fill(PlayerData.Instance.crewDeck.crew.Find(x=>x.infoId==crewId), count);

                    display.transform.SetParent(contractsRoot.transform, false);
                }

                contractsRoot.gameObject.SetActive(!reward.NoContracts);
            }                          
        }

        if (consumablePrefab != null)
        {
            consumablePrefab.gameObject.SetActive(false);
            if (consumablesRoot != null)
            {
                // Consumables are grouped the same way, so repeated ids show as one card with a
                // count, even though ContentCount counted each entry.
                var groups = (reward.consumables ?? Enumerable.Empty<string>()).GroupBy(x => x).ToList();

                foreach (var group in groups)
                {
                    var count = group.Count();
                    var infoId = group.Key;

                    var display = Instantiate(consumablePrefab);
                    display.gameObject.SetActive(true);

                    display.Fill(ConsumablesConfig.GetInstance().GetInfo(infoId), count);

                    display.transform.SetParent(consumablesRoot.transform, false);
                }

                consumablesRoot.gameObject.SetActive(!reward.NoConsumables);
            }
        }
    }
}
