/*
 * Shows one store item's tile and keeps it current. Fill stores the item and its price, and
 * UpdateUI writes the title, description, icon and price. UpdateUI also enables or disables the
 * button and shows an offline marker when a real-money or ad item is unavailable. UpdateUI runs
 * from Fill, whenever store reachability changes, and every half second from a coroutine. Tapping
 * the tile opens either the not-enough-currency dialog or the confirmation dialog.
 */
using I2.Loc;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using Torrobex.Game;

public class UIStoreItemDisplay : MonoBehaviour
{	 
	/// <summary>
	/// A separate one-shot free marker from UIStoreConfirm's: the first Fill with this same item
	/// prices it at 0 gems and clears the mark.
	/// </summary>
	public static StoreItemInfo freeItemInfo;

	private StoreItemInfo info;
	/// <summary>
	/// Offer tiles hide themselves once their item is purchased; other tiles stay visible.
	/// </summary>
	private bool isOffer;

	[SerializeField] private Text txtItemName;
	[SerializeField] private Text txtItemDescription;
	[SerializeField] private Image icon;
	[SerializeField] private UIPriceDisplay priceDisplay;
	[SerializeField] private GameObject offlineRoot;
	private Button button;
	private Price price;

	private void Awake()
	{
		button = GetComponent<Button>();
	}

	private void Start()
	{
		StartCoroutine(UpdateCR());
	}

	void OnStoreReachabilityChanged()
	{
		UpdateUI();
	}

	public void Fill(StoreItemInfo displayInfo, bool isOffer = false)
	{
		info = displayInfo;
		this.isOffer = isOffer;
		if(info == null) { return; }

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


		UpdateUI();
	}

	void OnEnable()
	{
		EventBus eventBus = EventBus.Instance;
		if(eventBus == null) { return; }

		eventBus.OnStoreItemPurchased += OnStoreItemPurchased;
		eventBus.OnStoreReachabilityChanged += OnStoreReachabilityChanged;
	}
	
	void OnDisable()
	{
		EventBus eventBus = EventBus.Instance;
		if(eventBus == null) { return; }

		eventBus.OnStoreItemPurchased -= OnStoreItemPurchased;
		eventBus.OnStoreReachabilityChanged -= OnStoreReachabilityChanged;
	}
	
	void OnStoreItemPurchased(StoreItemInfo storeItemInfo)
	{
		// Items are matched by id, so any purchase event for the same id hides this offer tile.
		if(isOffer && storeItemInfo.id == info.id)
		{
			gameObject.SetActive(false);
		}
	}

	public void OnPurchase()
	{
		if(info == null){ return; }
		
		// Only items whose cost is the enum's zero value are checked for affordability here. Every
		// other item goes straight to the confirmation dialog.
		if(info.cost == 0 && !PlayerData.Instance.CanAfford(price))
		{
			UINotEnough.Open();
		}
		else{ 
			UIStoreConfirm.Open(info);
		}
	}

	public void OnOfflineBtn()
	{
		UIMgr.Open("UICantPurchase");
	}

	void UpdateUI()
	{
		if(txtItemName != null)
		{
			string itemNameText = I2LocUtil.Get(info.locTitle);
			// For a scaled reward, the title from a ScaledCurrency reward replaces the localized
			// title; any other reward type keeps the localized one.
			if(info.isScaledReward && info.type == StoreItemInfo.Type.Reward)
			{		
				StoreRewardsConfig rewardsConfig = StoreRewardsConfig.GetInstance();
				if(rewardsConfig != null)
				{
					StoreRewardsConfig.IStoreReward reward = rewardsConfig.GetReward(info.referredID);
					if(reward is StoreRewardsConfig.ScaledCurrency)
					{
						itemNameText = (reward as StoreRewardsConfig.ScaledCurrency).Title;
					}
				}
			}
			txtItemName.text = itemNameText;
		}
			
		if(txtItemDescription != null)
		{
			txtItemDescription.text = I2LocUtil.Get(info.locDescription);	
		}

		if(icon != null)
		{
			icon.sprite = info.icon;
		}

		if(priceDisplay != null)
		{
			if(info.cost == StoreItemInfo.Cost.RealMoney)
			{
				if(IAPConfig.Instance != null)
				{
					var iap = IAPConfig.Instance.products.Find(x => {
						return x.id == info.iapID;
					});
					if(iap != null)
					{
						// This local price string is separate from the price field used for
						// currency items.
						string price = StoreConfig.GetInstance().GetIAPPrice(iap);
						// The item is available only when the store returned a price and the
						// purchase manager allows this product id. Otherwise the price is blanked,
						// the button is disabled and the offline marker is shown.
						bool isAvailable =  price != null && PurchaseMgr.CanPurchase(iap.id);
						if(isAvailable)
						{
							priceDisplay.FillIAP(price);
						}
						else
						{
							priceDisplay.FillIAP(string.Empty);
						}
						if(button != null)
						{
							button.interactable = isAvailable;
						}

						if(offlineRoot != null)
						{ 
							offlineRoot.SetActive(!isAvailable);
						}
					}
				}
			}	
			else if(info.cost == StoreItemInfo.Cost.Ad)
			{	
				bool isAvailable = VungleMgr.IsAdAvailable();
				// When no ad is available, the price display keeps its previous content; only the
				// button and the offline marker change.
				if(isAvailable)
				{
					priceDisplay.FillAds();
				}
				if(button != null)
				{
					button.interactable = isAvailable;
				}

				if(offlineRoot != null)
				{ 
					offlineRoot.SetActive(!isAvailable);
				}
			}
			else
			{
				priceDisplay.Fill(price, true);
			}
		}
	}

	IEnumerator UpdateCR()
	{
		while(true)
		{
			UpdateUI();
			// Uses unscaled real time, so refreshes continue when Time.timeScale is 0.
			yield return new WaitForSecondsRealtime(0.5f);
		}
	}
}
