/*
 * Runs a prize wheel paid for by watching an ad, which grants one of three boost multiplier
 * consumables. Open shows the screen by name. While the screen is enabled it listens for the
 * wheel's stop-spin animation event and turns off the ship camera's UI camera, and Start renders
 * the canvas through the sprite camera and restores the last wheel pose if a boost is still
 * active. A finished ad in OnAdComplete picks a random slot, grants that slot's boost size, saves
 * the slot and locks the buttons; the stop-spin event then calls UpdateUI, which unlocks them
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

public class UIMermando : MonoBehaviour
{
    public static string uiName = "UIMermando";

	/// <summary>
	/// Animator trigger for each wheel slot. Index i pairs with positionValues[i], and that same
	/// index is what gets saved as lastMermandoWheelPosition.
	/// </summary>
	public static string[] positionTriggers = { "A", "B", "C", "D", "E", "F", "G", "H" };
	/// <summary>
	/// Prize for each slot, parallel to positionTriggers. With a uniform pick over the 8 slots,
	/// Small comes up 4 times in 8, Medium 3 in 8 and Large 1 in 8.
	/// </summary>
	public static BoostSize[] positionValues = { BoostSize.Small, BoostSize.Large, BoostSize.Small, BoostSize.Medium,
													BoostSize.Small, BoostSize.Medium, BoostSize.Small, BoostSize.Medium };

	public enum BoostSize
	{
		Large,
		Medium,
		Small
	}

	public static void Open()
    {
        UIMgr.Open(uiName);
    }

	// *** INSTANCE FIELDS
	[SerializeField]
	private UIEffectDisplay multiplierGroup;
	[SerializeField]
	private Button adWatchBtn;
    [SerializeField]
    private Button reSpinAdWatchBtn;
    [SerializeField]
	private Button offlineBtn;
	[SerializeField]
	private Button closeBtn;
	[SerializeField]
	private Animator wheelAnimator;

    /// <summary>
    /// True while any of the three boost consumables is active; it re-queries the player's
    /// consumables on every read rather than caching a result.
    /// </summary>
    bool IsBoosted
    {
        get
        {
            var config = MermandoConfig.GetInstance();

            return PlayerData.Instance.consumables.HasActiveOfInfo(config.boostMultiplierLarge)
                || PlayerData.Instance.consumables.HasActiveOfInfo(config.boostMultiplierMedium)
                || PlayerData.Instance.consumables.HasActiveOfInfo(config.boostMultiplierSmall);
        }
    }

    // *** INSTANCE METHODS
    #region MonoBehaviour

    private void OnEnable()
	{
		// With no EventBus the method returns before touching the camera, so the UI camera stays
		// on in that case.
		var bus = EventBus.Instance;
		if (bus == null)
			return;
		bus.OnAnimEvtMermandoStopSpin += OnAnimEvtMermandoStopSpin;

		// Disable UI camera
		ShipCamera shipCam = Camera.main.GetComponent<ShipCamera>();
		// The ShipCamera may sit on Camera.main itself or on a parent, so both places are tried.
		if (null == shipCam)
			shipCam = Camera.main.GetComponentInParent<ShipCamera>();
		if (shipCam == null)
			return;
		shipCam.uiCamera.enabled = false;
	}

	private void OnDisable()
	{
		// Mirrors OnEnable: it unsubscribes the handler and turns the UI camera back on, with the
		// same early return when no EventBus exists.
		var bus = EventBus.Instance;
		if (bus == null)
			return;
		bus.OnAnimEvtMermandoStopSpin -= OnAnimEvtMermandoStopSpin;

		// Re-enable UI camera
		ShipCamera shipCam = Camera.main.GetComponent<ShipCamera>();
		if (null == shipCam)
			shipCam = Camera.main.GetComponentInParent<ShipCamera>();
		if (shipCam == null)
			return;
		shipCam.uiCamera.enabled = true;
	}

	void Start ()
    {
		var canvas = GetComponent<Canvas>();

		// Render canvas with the sprite camera
		ShipCamera shipCam = Camera.main.GetComponent<ShipCamera>();
		if (null == shipCam)
			shipCam = Camera.main.GetComponentInParent<ShipCamera>();
		// If no ShipCamera is found, Start ends here, so UpdateUI and the wheel-pose restore are
		// both skipped.
		if (shipCam == null)
			return;
		canvas.worldCamera = shipCam.spriteCamera;

		UpdateUI();

        // The slot saved by OnAdComplete. It is only replayed while a boost is active, so an
        // expired boost leaves the wheel in its default pose.
        int position = PlayerData.Instance.mermando.lastMermandoWheelPosition;
        // A saved position outside the trigger slots only skips restoring the wheel pose.
        if (IsBoosted && 0 <= position && position < positionTriggers.Length && wheelAnimator != null)
        {
            //Move to latest position
            wheelAnimator.SetTrigger(positionTriggers[position]);
            // Fired after the slot trigger, in the same order OnAdComplete uses with "Spin".
            wheelAnimator.SetTrigger("Initialize");
        }
    }

    #endregion

	/// <summary>
	/// Recomputes every control from the live boost state and ad availability. It runs from Start,
	/// both spin handlers and the stop-spin event, and it is the only place that makes the buttons
	/// locked by OnAdComplete interactable again.
	/// </summary>
	private void UpdateUI()
	{
        MermandoConfig config = MermandoConfig.GetInstance();

		// Multipliers
		if (multiplierGroup != null)
		{
            multiplierGroup.gameObject.SetActive(IsBoosted);

            // With no boost active, both stay empty, so Fill receives null and an empty string
            // while the group is hidden.
            PlayerConsumable consumable = null;
            string strDesc = string.Empty;

            // Checks run Small, Medium, Large, as on the HUD, so if more than one is active the
            // largest wins.
            if (PlayerData.Instance.consumables.HasActiveOfInfo(config.boostMultiplierSmall))
            {
                consumable = PlayerData.Instance.consumables.active.Find(x => x.consumableId == config.boostMultiplierSmall.id);
                strDesc = config.multiplierSmallLoc;
            }
            if (PlayerData.Instance.consumables.HasActiveOfInfo(config.boostMultiplierMedium))
            {
                consumable = PlayerData.Instance.consumables.active.Find(x => x.consumableId == config.boostMultiplierMedium.id);
                strDesc = config.multiplierMediumLoc;
            }
            if (PlayerData.Instance.consumables.HasActiveOfInfo(config.boostMultiplierLarge))
            {
                consumable = PlayerData.Instance.consumables.active.Find(x => x.consumableId == config.boostMultiplierLarge.id);
                strDesc = config.multiplierLargeLoc;
            }

            multiplierGroup.Fill(consumable, strDesc);
		}

		// Ad
        bool canPlayAd = VungleMgr.IsAdAvailable();

		// When all three are assigned, exactly one ad-related button shows: spin when unboosted
		// with an ad ready, respin when boosted with an ad ready, and offline when no ad is
		// available.
		if (adWatchBtn != null)
		{
			adWatchBtn.gameObject.SetActive(!IsBoosted && canPlayAd);
			adWatchBtn.interactable = !IsBoosted && canPlayAd;
		}

        if (reSpinAdWatchBtn != null)
        {
            reSpinAdWatchBtn.gameObject.SetActive(IsBoosted && canPlayAd);
            reSpinAdWatchBtn.interactable = IsBoosted && canPlayAd;
        }

		if (offlineBtn != null)
		{
			// The offline button serves only as a notice here: whenever it is shown, it is also
			// set non-interactable.
			offlineBtn.gameObject.SetActive(!canPlayAd);
			offlineBtn.interactable = false;
		}

		// Close button
        if (closeBtn != null)
		{
			// Undoes the lock that OnAdComplete puts on the close button during a spin.
			closeBtn.interactable = true;
		}
	}

	public void OnSpin()
	{
		UpdateUI();
        // Spin only plays an ad when no boost is active; a boosted player goes through OnRespin,
        // which skips this check.
        if (IsBoosted)
        {
            return;
        }
        // OnAdComplete is told whether the ad finished, and only a finished ad spins the wheel.
        VungleMgr.PlayAd(OnAdComplete);
    }

    public void OnRespin()
    {
        UpdateUI();
        VungleMgr.PlayAd(OnAdComplete);
    }

	public void OnOfflineBtn()
	{
		UIMgr.Open("UICantPurchase");
	}

	public void OnCloseBtn()
	{
		UIMgr.Close(uiName);
	}

	private void OnAdComplete(bool wasCompleted)
	{
		if (!wasCompleted)
			return;

		var mermandoConfig = MermandoConfig.GetInstance();
		// The integer Random.Range excludes its upper bound, so position is 0 to 7 and always a
		// valid index into both arrays.
		var position = Random.Range(0, positionValues.Length);
		string boostId = string.Empty;

		// For example, position 1 gives Large with trigger "B", and position 3 gives Medium with
		// trigger "D".
		BoostSize boostSize = positionValues[position];
		switch (boostSize)
		{
			case BoostSize.Large:
				boostId = mermandoConfig.boostMultiplierLarge.id;
				break;
			case BoostSize.Medium:
				boostId = mermandoConfig.boostMultiplierMedium.id;
				break;
			case BoostSize.Small:
				boostId = mermandoConfig.boostMultiplierSmall.id;
				break;
		}

        // Play animation
        if (wheelAnimator != null)
        {
            wheelAnimator.SetTrigger(positionTriggers[position]);
            wheelAnimator.SetTrigger("Spin");
        }

		// End previous consumables
		PlayerData.Instance.consumables.EndConsumable(mermandoConfig.boostMultiplierLarge);
		PlayerData.Instance.consumables.EndConsumable(mermandoConfig.boostMultiplierMedium);
		PlayerData.Instance.consumables.EndConsumable(mermandoConfig.boostMultiplierSmall);

		// Use consumable
		PlayerConsumable mermandoConsumable = new PlayerConsumable { consumableId = boostId };
		PlayerData.Instance.consumables.UseConsumable(mermandoConsumable);

		if (multiplierGroup != null)
		{
			// Stays hidden until the stop-spin event calls UpdateUI, which shows the group again
			// with the new boost.
			multiplierGroup.gameObject.SetActive(false);
		}

        // Save position
        PlayerData.Instance.mermando.lastMermandoWheelPosition = position;

		// These stay locked through the spin animation until OnAnimEvtMermandoStopSpin re-enables
		// them through UpdateUI.
		if (adWatchBtn != null)
		{
			adWatchBtn.interactable = false;
		}
		if (reSpinAdWatchBtn != null)
		{
			reSpinAdWatchBtn.interactable = false;
		}
		if (closeBtn != null)
		{
			closeBtn.interactable = false;
		}

        // Raised last, after the new boost and the saved position are in place.
        EventBus.Instance.MermandoWatchAd();
    }

    /// <summary>
    /// Reached through the EventBus subscription made in OnEnable when the wheel animation stops.
    /// </summary>
    private void OnAnimEvtMermandoStopSpin()
	{
		UpdateUI();
    }
}
