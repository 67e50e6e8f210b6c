/*
 * Shows the purchase confirmation dialog for one store item and carries out the purchase. Open
 * stores the item in a static field before opening the UI, and Start reads it to fill the price,
 * reward contents, description and icon. OnPurchase then branches on the cost type: a real-money
 * item raises the purchase event at once, an ad item plays an ad first, and a currency item pays
 * through PlayerData first. Each path closes the dialog once the purchase begins.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

public class UIStoreConfirm : MonoBehaviour
{
	public static string uiName = "UIStoreConfirm";
	/// <summary>
	/// Marks one item to be offered free once: when the dialog opens for this same object, the
	/// price becomes 0 gems and the mark is cleared.
	/// </summary>
	public static StoreItemInfo freeItemInfo;
	
	[SerializeField] private UIPriceDisplay priceDisplay;
	[SerializeField] private UIRewardDisplay rewardDisplay;
	[SerializeField] private Text txtDescription;
	[SerializeField] private Text txtHeader;
	[SerializeField] private Image icon;

	[SerializeField] private RectTransform contentRect;
	[SerializeField] private int singleContentHeight;
	[SerializeField] private int doubleContentHeight;
	[SerializeField] private int tripleContentHeight;
	
	private Price price;
	/// <summary>
	/// Static so that Open can set it before the dialog instance exists. Start and OnPurchase read
	/// it later.
	/// </summary>
	private static StoreItemInfo info;
	private bool isPurchaseLocked;

	public static void Open(StoreItemInfo itemInfoToUnlock)
	{
		info = itemInfoToUnlock;
		UIMgr.Open(uiName);
	}

	private void Start()
	{
		if(info == null) { return; }

		isPurchaseLocked = false;

		if(info == freeItemInfo)
		{ 
			freeItemInfo = null;
			price = new Price();
			price.Add(CcyType.Gems, 0);
		}
		else
		{
			price = info.price;
		}

		StoreRewardsConfig.IStoreReward reward = null;
		if(info.type == StoreItemInfo.Type.Reward)
		{
			StoreRewardsConfig rewardsConfig = StoreRewardsConfig.GetInstance();
			if(rewardsConfig != null)
			{
				reward = rewardsConfig.GetReward(info.referredID);
			}
			if(rewardDisplay != null)
			{
				rewardDisplay.Fill(reward.Reward);

				Vector2 size = contentRect.sizeDelta;
				// Picks the content height from the number of reward entries. For example, 2
				// entries give doubleContentHeight, and 4 or more give tripleContentHeight.
				if(rewardDisplay.ContentCount >= 3)
				{
					size.y = tripleContentHeight;
				}
				else if(rewardDisplay.ContentCount >= 2)
				{
					size.y = doubleContentHeight;
				}
				else
				{
					size.y = singleContentHeight;
				}

				contentRect.sizeDelta = size;
			}
		}
		else
		{
			Vector2 size = contentRect.sizeDelta;
			size.y = singleContentHeight;
			contentRect.sizeDelta = size;
		}

		if(priceDisplay != null)
		{
			if(info.cost == StoreItemInfo.Cost.RealMoney)
			{
				var purchases = IAPConfig.Instance.products;
				// The IAP product is matched by id. With no match, the price display is left
				// unfilled.
				var iap = purchases.Find(x => {
					return x.id == info.iapID;
				});
				if(iap != null)
				{
					priceDisplay.FillIAP(StoreConfig.GetInstance().GetIAPPrice(iap));	
				}
			}
			else if(info.cost == StoreItemInfo.Cost.Ad)
			{
				priceDisplay.FillAds();
			}
			else
			{
				priceDisplay.Fill(price, true);
			}
		}

		if(txtDescription != null)
		{
			string descriptionText = I2LocUtil.Get(info.locDescription);
			
			txtDescription.text = descriptionText;
			// Reward items hide the description, since their contents are listed by the reward
			// display.
			txtDescription.gameObject.SetActive(info.type != StoreItemInfo.Type.Reward);
		}

		if(icon != null)
		{
			icon.sprite = info.icon;
		}
	}

	public void OnPurchase()
	{
		if(info == null){ return; }
		// Guards against repeat taps while a payment or ad is in progress. The flag resets in Start,
		// and when the payment fails or the ad ends unfinished, so the player may tap again.
		if(isPurchaseLocked)
		{
			return;
		}
		isPurchaseLocked = true;

		if(info.cost == StoreItemInfo.Cost.RealMoney)
		{
			EventBus.Instance.StoreItemBeginPurchase(info);
			UIMgr.Close(uiName);
		}
		else if(info.cost == StoreItemInfo.Cost.Ad)
		{
			if(!VungleMgr.IsAdAvailable())
			{
				UIMgr.Open("UICantPurchase");
				UIMgr.Close(uiName);
			}
			else{ 
				// The dialog stays open while the ad plays; AdCompleted decides the outcome.
				VungleMgr.PlayAd(AdCompleted);
			}
		}
		else
		{
			// The lock stays set only when the player can afford the price, so a failed payment
			// leaves the button usable.
			isPurchaseLocked = PlayerData.Instance.CanAfford(price);
			PlayerData.Instance.TryPay(price, () => {	
				EventBus.Instance.StoreItemBeginPurchase(info);
				UIMgr.Close(uiName);
			}, true);
		}
	}

	/// <summary>
	/// A skipped or failed ad grants nothing and leaves the dialog open.
	/// </summary>
	public void AdCompleted(bool wasCompleted)
	{
		if(!wasCompleted)
		{
			isPurchaseLocked = false;
			return;
		}
		// A completed ad raises both the generic purchase event and the ad-watched event for the
		// same item.
		EventBus.Instance.StoreItemBeginPurchase(info);
		EventBus.Instance.StoreWatchAd(info);
		UIMgr.Close(uiName);
	}
}
