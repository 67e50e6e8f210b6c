/*
 * Builds one store category on screen. Fill hides the item template, sets the localized category
 * title, and adds an active clone of the template under itemsRoot for each item in the category.
 * Ad-priced items are left out while no ad is available.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStoreCategoryDisplay : MonoBehaviour
{	
	[SerializeField] private GameObject itemsRoot;
	[SerializeField] private UIStoreItemDisplay itemsPrefab;

	[SerializeField] private Text txtCatName;

	private StoreConfig.StoreItemCategory category;

	public void Fill(StoreConfig.StoreItemCategory displayCategory, bool isOffer = false)
	{
		if(itemsPrefab != null)
		{ 
			// The template object itself stays hidden, and only its clones are shown.
			itemsPrefab.gameObject.SetActive(false);
		}
		category = displayCategory;
		if(category == null) { return; }

		txtCatName.text = I2LocUtil.Get(category.locTitle);

		if(isOffer) 
		{
			// Only offer pages clear their old clones first; for other pages, a second Fill call
			// appends another set of items.
			Torrobex.Game.Util.DestroyAllChildrenClones(itemsRoot);
		}
		
		List<StoreItemInfo> items = displayCategory.list;
		
		int count = items.Count;
		for(int i=0; i<count; i++)
		{
			StoreItemInfo itemInfo = items[i];

			// Ignore the AD item if we don't have ads
			if(itemInfo.cost == StoreItemInfo.Cost.Ad && !VungleMgr.IsAdAvailable()) { continue; }
			
			UIStoreItemDisplay itemDisplay = Instantiate(itemsPrefab);
			// The suffix is the item's index in the source list, so skipped ad items leave gaps,
			// such as (0) then (2).
			itemDisplay.name = string.Format("{0} ({1})", itemDisplay.name, i);

			itemDisplay.gameObject.SetActive(true);
			itemDisplay.Fill(itemInfo, isOffer);
			
			// Passing false keeps the clone's local layout values instead of preserving its world
			// position under the new parent.
			itemDisplay.transform.SetParent(itemsRoot.transform, false);
		}
	}
}
