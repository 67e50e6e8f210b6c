/*
 * Plays flying icons from a world position to UI targets when the event bus reports currency,
 * pending rewards, XP, contracts or consumables. Currency, reward and XP events start a coroutine
 * at once. Contract and consumable events are queued and flushed in Update only while UIMgr
 * reports no active UI. Each batch builds one StartDelayed enumerator per icon and advances them
 * together by hand in RunParallelCR. Prices stay in pricesInFly while their icons fly, and
 * WaitCurrencyFly polls that through the static current instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrobex.Game;
using UnityEngine;

public class CurrencyFlying : MonoBehaviour
{
	public static CurrencyFlying current;

	/// <summary>
	/// Cap on icons per currency in one price; smaller amounts fly one icon per unit.
	/// </summary>
	[SerializeField] private int count = 5;
	[SerializeField] private float flyTime = 1f;
	[SerializeField] private float delay = 0.3f;
	[SerializeField] private float positionVar = 2.5f;
    /// <summary>
    /// XP per flying icon: 130 XP with 20 gives (int)6.5 = 6 icons, at most xpMaxCount.
    /// </summary>
    [SerializeField] private float xpDevider = 20;
    [SerializeField] private int xpMaxCount = 15;

    /// <summary>
    /// Queued until no UI is open; a consumable used before then is removed and never flies.
    /// </summary>
    private readonly List<PlayerConsumable> consumablesToFly = new List<PlayerConsumable>();
    private readonly List<string> contractsToFly = new List<string>();
    /// <summary>
    /// Prices whose icons are still in the air; ShowPriceCR adds and removes them, and
    /// WaitCurrencyFly polls them.
    /// </summary>
    private readonly List<Price> pricesInFly = new List<Price>();
	
	public bool IsPriceFlying(Price price)
	{
		return pricesInFly.Contains(price);
	}

    private void OnEnable()
    {
	// If there is no event bus at enable time, nothing is subscribed, and only a later enable
	// tries again.
	var bus = EventBus.Instance;
        if (bus == null)
        {
            return;
        }
        bus.OnCurrencyGiven += OnCurrencyGiven;
        bus.OnPendingRewardAdded += OnPendingRewardAdded;
        bus.OnContractAdded += OnContractAdded;
        bus.OnPlayerXpGained += OnPlayerXpGained;

        bus.OnConsumableAddedToInventory += OnConsumableAddedToInventory;
        bus.OnConsumableUsed += OnConsumableUsed;
    }

    private void OnDisable()
    {
	var bus = EventBus.Instance;
        if (bus == null)
        {
            return;
        }
        bus.OnCurrencyGiven -= OnCurrencyGiven;
        bus.OnPendingRewardAdded -= OnPendingRewardAdded;
        bus.OnContractAdded -= OnContractAdded;
        bus.OnPlayerXpGained -= OnPlayerXpGained;
        
        bus.OnConsumableAddedToInventory -= OnConsumableAddedToInventory;
        bus.OnConsumableUsed -= OnConsumableUsed;
    }
    
    private void Awake()
	{
		// The last instance to wake becomes current; OnDestroy clears it only if it is still this
		// one.
		current = this;
	}

    private void Update()
    {
        if (consumablesToFly.Count != 0 && Torrobex.Game.UIMgr.GetActiveUICount() == 0)
        {
            // StartCoroutine runs ShowConsumablesCR up to its first yield, by which point ToList
            // has copied the textures, so clearing the queue next does not empty the batch.
            StartCoroutine(ShowConsumablesCR(Level.current.TheShip.transform.position, consumablesToFly));
            consumablesToFly.Clear();
        }
	    if (contractsToFly.Count != 0 && Torrobex.Game.UIMgr.GetActiveUICount() == 0)
        {
            StartCoroutine(ShowContractsCR(Level.current.TheShip.transform.position, contractsToFly));
            contractsToFly.Clear();
	    }
    }
	
	private void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}

	private void OnPendingRewardAdded(Reward reward, Vector3 position)
	{
		if (reward == null || reward.IsEmpty())
		{
			return;
		}

		// A zero vector means no position was given, so the icons start from the ship; a real
		// origin at exactly zero does the same.
		if (position == default(Vector3))
		{
			position = Level.current.TheShip.transform.position;
		}
		// Pending rewards send every currency to the prestige target instead of the per-currency
		// displays.
		StartCoroutine(ShowPriceCR(position, reward.currency, true));
	}

	private void OnCurrencyGiven(Price price, Vector3 position, StoreItemInfo itemInfo)
	{
		if (position == default(Vector3))
		{
			position = Level.current.TheShip.transform.position;
		}
		StartCoroutine(ShowPriceCR(position, price));
	}

    private void OnContractAdded(string crewId)
    {
        contractsToFly.Add(crewId);
    }

    private void OnPlayerXpGained(int amount, Vector3 position)
    {
        if (position == default(Vector3))
        {
            position = Level.current.TheShip.transform.position;
        }
	    StartCoroutine(ShowXpCR(position, amount));
    }

    private void OnConsumableAddedToInventory(PlayerConsumable consumable)
    {
        consumablesToFly.Add(consumable);
    }

    private void OnConsumableUsed(PlayerConsumable consumable)
    {
        consumablesToFly.Remove(consumable);
    }
    
    private IEnumerator ShowXpCR(Vector3 from, int amount)
    {
        // Amounts under xpDevider, or negative ones, give zero icons.
        var realCount = Mathf.Clamp((int)(amount / xpDevider), 0, xpMaxCount);

        var target = UIBase.current.XpTarget;
        var texture = AllCurrencyConfigs.GetInstance().xpFlyingCurrency;

        yield return InternalShowCR(from, target, texture, realCount, null);
    }

    private IEnumerator ShowConsumablesCR(Vector3 from, List<PlayerConsumable> consumables)
    {
        if (consumables == null)
        {
            yield break;
        }

        if (consumables.Count == 0)
        {
            yield break;
        }

        var target = UIBase.current.ConsumablesTarget;
        var textures = consumables.Select(consumable => consumable.Info.currencyTexture).ToList();
        yield return InternalShowCR(from, target, textures, null);
    }
    
    private IEnumerator ShowContractsCR(Vector3 from, List<string> contracts)
    {
        if (contracts == null)
        {
            yield break;
        }

        if (contracts.Count == 0)
        {
            yield break;
        }

        var config = CrewConfig.GetInstance();
        if (config == null)
        {
            yield break;
        }

        var target = UIBase.current.ContractsTarget;
        // One icon per queued contract, so a repeated id flies several icons.
        var textures = contracts.Select(x => config.GetInfo(x).currencyTexture).ToList();
        yield return InternalShowCR(from, target, textures, null);
    }

    private IEnumerator InternalShowCR(Vector3 from, CurrencyFlyingTarget to, Texture texture, int count, InfoClip sound)
    {
        var coroutines = new List<IEnumerator>();

        for (var i = 0; i < count; i++)
        {
            // Icon i starts delay * i seconds later, e.g. 0, 0.3, 0.6 s; its sound plays now, when
            // scheduled, not at launch.
            coroutines.Add(StartDelayed(delay * i, from, to, texture));
            AudioMgr.Instance.PlaySFX(sound, 1f, true);
        }

        yield return RunParallelCR(coroutines);
    }
    
    private IEnumerator InternalShowCR(Vector3 from, CurrencyFlyingTarget to, List<Texture> textures, InfoClip sound)
    {
        var coroutines = new List<IEnumerator>();

        for (var i = 0; i < textures.Count; i++)
        {
	    var texture = textures[i];
            coroutines.Add(StartDelayed(delay * i, from, to, texture));
            AudioMgr.Instance.PlaySFX(sound, 1f, true);
        }

        yield return RunParallelCR(coroutines);
    }

	private IEnumerator ShowPriceCR(Vector3 from, Price price, bool prestige = false)
	{
		if (price == null || price.IsEmpty())
		{
			yield break;
		}
		
		// Added before the first yield, so a WaitCurrencyFly made right after the event already
		// sees the price.
		pricesInFly.Add(price);
		{
	        var coroutines = new List<IEnumerator>();
	        foreach (var pair in price.Amounts)
	        {
	            var target = !prestige ? UIPlayerCurrencyDisplay.visualTargets[pair.type] : UIBase.current.PrestigeTarget;
	            var config = AllCurrencyConfigs.GetInstance().GetConfig(pair.type);

	            if (config == null)
	            {
	                continue;
	            }

	            if (pair.amount <= 0)
	            {
	                continue;
	            }

	            // At most count icons per currency: 3 coins with count 5 give 3 icons, and 100
	            // coins give 5.
	            for (int i = 0, realCount = System.Math.Min(pair.amount, count); i < realCount; i++)
	            {
	                coroutines.Add(StartDelayed(delay * i, from, target, config.currencyTexture));
	                AudioMgr.Instance.PlaySFX(config.sound, 1f, true);
	            }
        	}
        	// Stepped here one frame at a time, so the price stays in pricesInFly until every icon
        	// has finished.
        	var parallel = RunParallelCR(coroutines);
			while (parallel.MoveNext())
        	{
            		yield return null;
        	}
		}
        pricesInFly.Remove(price);
	}

    /// <summary>
    /// Each frame steps every child, finished ones included, since MoveNext keeps returning false.
    /// The loop ends the frame after all children report false; an empty list takes one frame.
    /// </summary>
    private IEnumerator RunParallelCR(List<IEnumerator> coroutines)
    {
        var allDone = false;
        while (!allDone)
        {
            allDone = true;
            coroutines.ForEach(x =>
            {
                if (x.MoveNext())
                {
                    allDone = false;
                }
            });
            yield return null;
        }
    }

    private IEnumerator StartDelayed(float fullDelay, Vector3 from, CurrencyFlyingTarget to, Texture texture)
	{
		// With no target, this icon ends at once and adds nothing to the batch.
		if (to == null)
		{
			yield break;
		}
		// Waited step by step, as RunParallelCR steps through a nested wait without waiting on it.
		for (float waited = 0f; waited < fullDelay; waited += Time.deltaTime)
		{
			yield return null;
		}
		// If there is no canvas, camera or pooled object, this icon is skipped silently.
		var canvas = to.GetComponentInParent<Canvas>();
		if (canvas == null)
		{
			yield break;
		}
		if (canvas.worldCamera == null)
		{
			yield break;
		}
		var flyingObj = PrefabPool.Get("FlyingCcy");
		if (flyingObj == null)
		{
			yield break;
		}
		// Random horizontal spread on x and z, each within plus or minus positionVar.
		var adjustedFrom = from + new Vector3(UnityEngine.Random.Range(-positionVar, positionVar), 0f, UnityEngine.Random.Range(-positionVar, positionVar));
		
		var cameraPos = canvas.worldCamera.transform.position;
		// Fallback start: planeDistance along the camera-to-source direction, used if the ray
		// misses the target's plane.
		var startPos = cameraPos + (adjustedFrom - cameraPos).normalized * canvas.planeDistance;
		// The plane passes through the target, normal to its forward axis; a hit places the icon
		// at the target's depth, on screen over the source.
		var plane = new Plane(-to.transform.forward, to.transform.position);
		var ray = new Ray(cameraPos, adjustedFrom - cameraPos);
		float rayDist;
		if (plane.Raycast(ray, out rayDist))
		{
			startPos = ray.GetPoint(rayDist);
		}
		
		var renderers = flyingObj.GetComponentsInChildren<Renderer>(true);
		foreach (var r in renderers)
		{
			r.sortingOrder = 1;
		}
		
        flyingObj.transform.SetParent(transform);
		flyingObj.transform.position = startPos;
		flyingObj.SetActive(true);
		CurrencyFlyingObject ccyFlying = flyingObj.GetComponent<CurrencyFlyingObject>();
		if (ccyFlying != null)
		{
			ccyFlying.StartFly(to, texture, flyTime, fullDelay);
		}
		// Ends when the flying object finishes; with no CurrencyFlyingObject it never ends. Checked
		// each step, as RunParallelCR steps through a nested wait without waiting on it.
		while (ccyFlying == null || ccyFlying.IsFlying)
		{
			yield return null;
		}
	}
}
