/*
 * Runs the store screen, which has four category pages (offers, crew, boosts, gems) in one
 * scrolling list. Start fills each page from StoreConfig, shows a random shopkeeper line with a
 * sound, and starts a timer that animates the shopkeeper away. Each frame, Update highlights the
 * tab of the first visible page and refreshes the offer countdown. OpenGems opens the screen and
 * leaves a pending rect that the next Update scrolls to. While enabled, the store signals a top
 * panel change on the EventBus and refills the offer page whenever the store timer refreshes.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Torrobex.Game;

public class UIStore : MonoBehaviour 
{
	public static string uiName = "UIStorev2";
	public enum Category {
		Offer,
		Crew,
		Boost,
		Gem
	}

	[Serializable]
	public class CategoryPage {
		public string pageID;
		public UIStoreCategoryDisplay category;
		public Button tabButton;
		public GameObject tabActiveRoot;
		public GameObject tabInactiveRoot;
	}
	
	[SerializeField] private CategoryPage offerPage;
	[SerializeField] private CategoryPage crewPage;
	[SerializeField] private CategoryPage boostPage;
	[SerializeField] private CategoryPage gemPage;

	[SerializeField] private UILinkableScroll linkableScroll;

	[SerializeField] private GameObject storeKeeper;
	[SerializeField] private Text storeKeeperText;
	[SerializeField] private float storeKeeperTimeout;
	[SerializeField] private List<InfoClip> storeKeeperSFX;
	[SerializeField] private List<string> storeKeeperDialogLocs;

	[SerializeField] private Text offerText;
	/// <summary>
	/// Holds a one-shot scroll target: OpenGems sets it, and the next Update scrolls to it and
	/// clears it.
	/// </summary>
	[NonSerialized] private RectTransform initialVisibleCategory = null;
	private static int CLOSE   = Animator.StringToHash("Close");
	private static int CLOSING = Animator.StringToHash("Closing");

	private CategoryPage lastVisiblePage;
    /// <summary>
    /// Static, so the value chosen before opening the store applies to every later store instance
    /// in its Start.
    /// </summary>
    public static bool showStoreKeeper = true;

    public static void Open() 
	{ 
		UIMgr.Open(uiName);
	}

	public static void OpenGems()
	{
		// The returned Canvas is expected to carry this UIStore. Setting the field before its
		// first Update is what makes the screen open scrolled to the gem page.
		Canvas root = UIMgr.Open(uiName);

		UIStore store = root.GetComponent<UIStore>();
		if(store != null)
		{
			RectTransform gemRect = store.gemPage.category.GetComponent<RectTransform>();
			if(gemRect == null)
			{
				return;
			}
			store.initialVisibleCategory = gemRect;
		}
	}

	void OnEnable() 
	{
		EventBus bus = EventBus.Instance;
		if(bus == null)
		{
			return;
		}

		// UITopPanel subscribes to OnTopPanelChanged and switches its canvas mode from it; the
		// store passes true here and false on disable.
		bus.TopPanelChanged(true);
		bus.OnStoreTimerRefreshed += OnStoreTimerRefreshed;
	}
	
	void OnDisable() 
	{
		EventBus bus = EventBus.Instance;
		if(bus == null)
		{
			return;
		}

		bus.TopPanelChanged(false);
		bus.OnStoreTimerRefreshed -= OnStoreTimerRefreshed;
	}

	private void Start () 
	{
		StoreConfig itemConfig = StoreConfig.GetInstance();
		
		// Only the offer page is filled with the offer flag, which clears earlier clones first, so
		// refreshing it on a timer does not stack duplicates.
		offerPage.category.Fill(itemConfig.OfferCategory, true);
		crewPage.category.Fill(itemConfig.crewCategory);
		boostPage.category.Fill(itemConfig.boostCategory);
		gemPage.category.Fill(itemConfig.gemCategory);

		if(storeKeeperText != null)
		{
			// Random.Range with int arguments excludes the upper bound, so with 3 lines the index
			// is 0, 1 or 2.
			int randomConv = UnityEngine.Random.Range(0, storeKeeperDialogLocs.Count);
			storeKeeperText.text = I2LocUtil.Get(storeKeeperDialogLocs[randomConv]);
			AudioMgr.Instance.PlaySFX(storeKeeperSFX.Random(), 1f, false);		
		}

		if(storeKeeper != null)
		{
			storeKeeper.SetActive(showStoreKeeper);
		}

		// The dismiss timer starts whether or not the shopkeeper is shown.
		StartCoroutine(AutoDismissCR());
	}

	public void OnStoreTimerRefreshed() 
	{
		StoreConfig itemConfig = StoreConfig.GetInstance();
		offerPage.category.Fill(itemConfig.OfferCategory, true);
	}

	public IEnumerator AutoDismissCR() 
	{
		yield return new WaitForSeconds(storeKeeperTimeout);
		DismissStoreKeeper();
	}

	public void DismissStoreKeeper() { StartCoroutine(DismissStoreKeeperCR()); }
	public IEnumerator DismissStoreKeeperCR () 
	{
		if(storeKeeper == null) { yield break; }

		Animator keeperAnimator = storeKeeper.GetComponent<Animator>();
		if(keeperAnimator == null) { yield break; }

		// The shopkeeper's Image is hidden at once, while the loop below waits for the animator to
		// reach the Close state before the object is deactivated.
		keeperAnimator.Play(CLOSING);
		Image keeperImage = storeKeeper.GetComponent<Image>();
		if(keeperImage != null)
		{
			keeperImage.enabled = false;
		}

		AnimatorStateInfo currState = keeperAnimator.GetCurrentAnimatorStateInfo(0);
		// Each frame compares the layer 0 state hash with the previous frame's. Frames with no
		// state change are skipped, and a change to any state other than Close keeps the loop
		// polling.
		for (int prevHash = currState.shortNameHash, currHash = prevHash; ;prevHash = currHash) 
		{
			yield return null;

			currState = keeperAnimator.GetCurrentAnimatorStateInfo(0);
			currHash = currState.shortNameHash;
			if (prevHash == currHash) { continue; }			
			
			if(currHash == CLOSE)
			{
				storeKeeper.SetActive(false);
				yield break;
			}
		}
    }

    public void Update()
    {
		if(linkableScroll == null) { return; }
        if(initialVisibleCategory != null)
        {				
			linkableScroll.ScrollToRect(initialVisibleCategory);
			initialVisibleCategory = null;
        }

		// Tab highlighting is skipped while the scroll is moving toward a target. Otherwise the
		// pages are checked in order offer, crew, boost, gem, and the first visible one wins; if
		// offers and crew are both partly visible, offers is highlighted.
		if(!linkableScroll.IsTargeting)
		{ 
			if(IsCategoryVisible(offerPage))
			{
				SetCategoryActive(offerPage);
			}
			else if(IsCategoryVisible(crewPage))
			{
				SetCategoryActive(crewPage);
			}
			else if(IsCategoryVisible(boostPage))
			{
				SetCategoryActive(boostPage);
			}
			else if(IsCategoryVisible(gemPage))
			{
				SetCategoryActive(gemPage);
			}
		}

		PlayerData playerData = PlayerData.Instance;
		if(playerData == null) { return; } 
		if(offerText != null)
		{
			// The countdown text is rewritten every frame from the player's store data, so it
			// needs no separate timer.
			offerText.text = Util.FormatTime(playerData.store.OfferTimeLeft);
		}
    }

   
	/// <summary>
	/// Takes an int so it can be called with a plain number. The cast maps 0 to Offer, 1 to Crew, 2
	/// to Boost and 3 to Gem; any other value matches no case and changes nothing.
	/// </summary>
	public void SetCategoryActive(int category)
	{ 
		SetCategoryActive((Category)category); 
	}
	private void SetCategoryActive(Category category)
	{
		switch(category) 
		{
			case Category.Boost:
			SetCategoryActive(boostPage);
			break;

			case Category.Crew:
			SetCategoryActive(crewPage);
			break;

			case Category.Gem:
			SetCategoryActive(gemPage);
			break;

			case Category.Offer:
			SetCategoryActive(offerPage);
			break;
		}
	}

	/// <summary>
	/// All four pages are updated on every call, so exactly the chosen page shows its active tab
	/// and the other three show their inactive tab.
	/// </summary>
	private void SetCategoryActive(CategoryPage categoryPage)
	
	{
		UpdateCategory(offerPage, categoryPage == offerPage);
		UpdateCategory(crewPage, categoryPage == crewPage);
		UpdateCategory(boostPage, categoryPage == boostPage);
		UpdateCategory(gemPage, categoryPage == gemPage);
	}

	/// <summary>
	/// Returns false when there is no scroll or no RectTransform, so such a page is never picked as
	/// the visible one.
	/// </summary>
	private bool IsCategoryVisible(CategoryPage categoryPage)
	{
		RectTransform categoryRect = categoryPage.category.GetComponent<RectTransform>();
		
		if(linkableScroll == null)
		{
			return false;
		}

		if(categoryRect == null)
		{
			return false;
		}

		return linkableScroll.IsRectVisible(categoryRect);
	}

	private void UpdateCategory(CategoryPage categoryPage, bool isVisible)
	{
		categoryPage.tabActiveRoot.SetActive(isVisible);
		categoryPage.tabInactiveRoot.SetActive(!isVisible);
	}
}
