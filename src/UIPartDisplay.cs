/*
 * Shows one ship part as a card: its title, category, rarity, stars, level, power and rolled
 * perks, with buttons to equip, unequip, identify, level up, sell or open details. A caller uses
 * one of two Fill overloads. The instance overload records the instance and then runs the info
 * overload, which finds the slot, rebuilds the perk rows, sets up the compare panel and ends in
 * UpdateUI. UpdateUI recomputes everything that depends on equip state, whether the player is
 * alive, and feature unlocks. It runs again after each button action, and on part level-up, player
 * death and respawn events received while the component is enabled. Equip, unequip and sell move
 * instances between the player's part list and the ship slot.
 */
using I2.Loc;
using UnityEngine;

using UnityEngine.UI;
using Torrobex.Game;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class UIPartDisplay : MonoBehaviour
{
    [SerializeField] private ShipVisual shipVisual;

    [SerializeField] private Text partTitleTxt = null;
    [SerializeField] private Text partCategoryTxt = null;
    [SerializeField] private Text partRarityTxt = null;

    [SerializeField] private GameObject equippedRoot = null;
    [SerializeField] private GameObject unequippedRoot = null;
    
    [SerializeField] private UnityEngine.UI.Button equipBtn = null;
    [SerializeField] private UnityEngine.UI.Button unequipBtn = null;
    [SerializeField] private UnityEngine.UI.Button identifyBtn = null;
    [SerializeField] private UnityEngine.UI.Button infoBtn = null;
    [SerializeField] private UnityEngine.UI.Button levelupBtn = null;
    [SerializeField] private UnityEngine.UI.Button sellBtn = null;
    [SerializeField] private Image icon = null;
    [SerializeField] private bool useBigIcon = false;

    [SerializeField] private Text partLevelTxt = null;

    [SerializeField] private UIPriceDisplay levelupPriceDisplay = null;
    [SerializeField] private UIPriceDisplay sellPriceDisplay = null;

    [SerializeField] private Transform perksRoot = null;
    [SerializeField] private UIPerkDisplay perkDisplayPrefab = null;
    [SerializeField] private UIPerkDisplay perkSpecialDisplayPrefab = null;
    /// <summary>
    /// Holds the rows made for this card's own perks so that UpdateUI can refresh them; the compare
    /// rows are not tracked here.
    /// </summary>
    private List<UIPerkDisplay> perkDisplays = new List<UIPerkDisplay>();

    [SerializeField] private UnityEngine.UI.Image powerIcon = null;
    [SerializeField] private Text powerTitleTxt = null;
    [SerializeField] private Text powerValueTxt = null;

    /// <summary>
    /// The first N stars are shown, where N is the star count for the part's rarity; the rest are
    /// hidden.
    /// </summary>
    [SerializeField] private GameObject[] stars = null;

    [SerializeField] private GameObject commonRoot = null;
    [SerializeField] private GameObject rareRoot = null;
    [SerializeField] private GameObject legendaryRoot = null;

    [Space]
    [SerializeField] private GameObject compareButton = null;
    [SerializeField] private GameObject compareGroup = null;
    [SerializeField] private Transform comparePerksRoot = null;
    [SerializeField] private UIPerkDisplay comparePerkDisplayPrefab = null;
    [SerializeField] private UIPerkDisplay comparePerkSpecialDisplayPrefab = null;

    /// <summary>
    /// Maps the seconds since the first press of the level-up button to level-ups per second while
    /// the press is held.
    /// </summary>
    [SerializeField] private AnimationCurve tapAndHoldFrequency = null;

    /// <summary>
    /// These colours tint the power value and icon: higher or lower than the other part in the
    /// slot, equal, or equipped.
    /// </summary>
    [SerializeField] private Color powerHigherColor = Color.green;
    [SerializeField] private Color powerLowerColor = Color.red;
    [SerializeField] private Color powerEqualColor = Color.black;
    [SerializeField] private Color equippedColor = Color.white;

    /// <summary>
    /// Stays true while the card shows a part definition with no owned instance; only the instance
    /// Fill overload sets it back to false.
    /// </summary>
    private bool infoOnly = false;
    private PartInfo partInfo;
    private SlotInstance slotInst;
    private PartInstance partInst;
    private UIShipUpgradeMenu parentUI = null;
    private Animator animator = null;
    /// <summary>
    /// The hashes are computed once so that each SetTrigger call avoids hashing the trigger name.
    /// </summary>
    private static int equippedTrigger = Animator.StringToHash("Equipped");
    private static int unequippedTrigger = Animator.StringToHash("Unequipped");


    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        if (perkDisplayPrefab != null)
        {
            perkDisplayPrefab.gameObject.SetActive(false);
        }
        if (perkSpecialDisplayPrefab != null)
        {
            perkSpecialDisplayPrefab.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // With no event bus, handlers are neither added nor removed, and OnDisable mirrors this,
        // so every subscription has a matching removal.
        var eventBus = EventBus.Instance;
        if (eventBus == null)
            return;
        eventBus.OnPartLevelUp += OnPartLevelup;
        eventBus.OnActorDied += OnActorDied;
        eventBus.OnPlayerRespawned += OnPlayerRespawned;
    }

    private void OnDisable()
    {
        var eventBus = EventBus.Instance;
        if (eventBus == null)
            return;
        eventBus.OnPartLevelUp -= OnPartLevelup;
        eventBus.OnActorDied -= OnActorDied;
        eventBus.OnPlayerRespawned -= OnPlayerRespawned;
    }

    /// <summary>
    /// Stores the instance before delegating so the info overload sees it for perks, compare state
    /// and equip state. It then resets infoOnly, which the delegate sets to true. A null instance
    /// leaves the card unchanged.
    /// </summary>
    public void Fill(PartInstance inst, UIShipUpgradeMenu shipUpgradeUI)
    {
        if (inst == null)
            return;
        partInst = inst;
        var pd = PlayerData.Instance;
        if (pd == null)
            return;
        // A null slot makes the info overload find the slot on the ship base by the part's slot
        // node.
        Fill(inst.Info, null, shipUpgradeUI);
        infoOnly = false;
    }

    /// <summary>
    /// Only hides the star objects; perk rows and texts stay as they are.
    /// </summary>
    public void Dispose()
    {
        for (int i = 0; i < stars.Length; ++i)
        {
            stars[i].SetActive(false);
        }
    }


    /// <summary>
    /// Sets infoOnly before anything else. It returns early, before UpdateUI runs, when info,
    /// player data or the ship is missing, so the card can end up only partly updated.
    /// </summary>
    public void Fill(PartInfo info, SlotInstance slot, UIShipUpgradeMenu shipUpgradeUI)
    {
        parentUI = shipUpgradeUI;

        infoOnly = true;
        
        if (info == null)
            return;
        partInfo = info;
        slotInst = slot;

        if (partTitleTxt != null)
        {
            partTitleTxt.text = I2LocUtil.Get(partInfo.locTitle);
        }


        var pd = PlayerData.Instance;
        if (pd == null)
            return;
        if (pd.ship == null)
            return;

		// When no ShipVisual is assigned in the inspector, it is looked up on the current level's
		// ship. Equip and unequip do nothing without one.
		if(shipVisual == null && Level.current != null)
			shipVisual = Level.current.TheShip.GetComponentInChildren<ShipVisual> ();

        var shipBase = pd.ship.shipBase;
        if (slotInst == null && shipBase != null)
            slotInst = shipBase.GetSlot(partInfo.slotNode);
        

        if (partInfo == null)
            return;

        if (icon != null)
        {
            icon.sprite = useBigIcon ? partInfo.bigIcon : partInfo.icon;
        }
        if (powerTitleTxt != null)
        {
            powerTitleTxt.text = I2LocUtil.Get(PartsConfig.GetInstance().PowerLoc(partInfo.type));
        }

        if (perksRoot != null && perkDisplayPrefab != null && perkSpecialDisplayPrefab != null)
        {
            perkDisplays.Clear();
            Torrobex.Game.Util.DestroyAllChildrenClones(perksRoot.gameObject);
            // Sorting by -1 and 1 puts perks with specialUIDisplay first while keeping the rest in
            // their rolled order. An info-only display has no instance, so no rolled perks.
            var rolledPerks = (partInst != null ? partInst.rolledPerks : new List<Perk>()).OrderBy(it => it.specialUIDisplay ? -1 : 1);
            foreach (var perk in rolledPerks)
            {
                if (perk == null)
                    continue;
                var displayPrefab = perk.specialUIDisplay ? perkSpecialDisplayPrefab : perkDisplayPrefab;
                var perkDisplay = Instantiate(displayPrefab);
                perkDisplay.transform.SetParent(perksRoot, false);
                perkDisplay.Fill(perk);
                perkDisplays.Add(perkDisplay);
            }
        }

        // True when the slot holds an instance other than this card's. Only then are the compare
        // button and the compare perk rows shown.
        var otherPartEquipped = slotInst != null && !slotInst.IsEmpty() && slotInst.part != partInst;
        if (compareButton != null)
        {
            compareButton.gameObject.SetActive(otherPartEquipped);
        }
        if (otherPartEquipped && comparePerksRoot != null && comparePerkDisplayPrefab != null && comparePerkSpecialDisplayPrefab != null)
        {
            // The compare rows are rebuilt on each Fill. The templates are hidden, so each clone
            // is switched on explicitly before it is filled.
            Torrobex.Game.Util.DestroyAllChildrenClones(comparePerksRoot.gameObject);
            comparePerkDisplayPrefab.gameObject.SetActive(false);
            comparePerkSpecialDisplayPrefab.gameObject.SetActive(false);
            var rolledPerks = slotInst.part.rolledPerks.OrderBy(it => it.specialUIDisplay ? -1 : 1);
            foreach (var perk in rolledPerks)
            {
                if (perk == null)
                    continue;
                var displayPrefab = perk.specialUIDisplay ? comparePerkSpecialDisplayPrefab : comparePerkDisplayPrefab;
                var perkDisplay = Instantiate(displayPrefab);
                perkDisplay.transform.SetParent(comparePerksRoot, false);
                perkDisplay.gameObject.SetActive(true);
                perkDisplay.Fill(perk);
            }
        }
        
        // For example, a rarity that maps to 2 stars with 5 star objects turns on stars 0 and 1
        // and turns off 2 to 4. A null entry returns from Fill, skipping the rarity roots and
        // UpdateUI.
        var starCount = HSUtil.RarityToStarCount(partInfo.rarity);
        for(int i = 0; i < stars.Length; ++i)
        {
            var star = stars[i];
            if (star == null) return;
            star.SetActive(i < starCount);
        }

        // Each root matches one rarity, so a rarity other than these three hides all three roots.
        if (commonRoot != null)
        {
            commonRoot.SetActive(partInfo.rarity == Rarity.Common);
        }
        if (rareRoot != null)
        {
            rareRoot.SetActive(partInfo.rarity == Rarity.Rare);
        }
        if (legendaryRoot != null)
        {
            legendaryRoot.SetActive(partInfo.rarity == Rarity.Legendary);
        }
        
        UpdateUI();
    }   

    /// <summary>
    /// Needs partInfo to be set and Level.current to be non-null, because both are read with no
    /// check. partInst may be null, which happens on an info-only card.
    /// </summary>
    private void UpdateUI()
    {
        // Equipped means the slot holds this exact instance reference, not merely a part of the
        // same definition.
        bool isEquipped = slotInst != null && !slotInst.IsEmpty() && slotInst.part == partInst;
        // Whether the player is alive only gates whether the equip and unequip buttons can be
        // clicked.
        bool playerAlive = Level.current.TheShip.Actor.IsAlive;

		// Without an instance the level shows as 1, and the part counts as identified with the
		// power of that level.
		int level = partInst == null ? 1 : partInst.level;
		bool identified = partInst == null || partInst.identified;
		// With no instance, the power is the progression value for level 1 of this part type.
		float power = partInst == null ? (float)Progression.PartPower(level, partInfo.type) : partInst.Power();

        // An unidentified instance shows the unknown text in place of its level.
        if (partLevelTxt != null)
            partLevelTxt.text = partInst == null || partInst.identified ? I2LocUtil.GetParam(PartsConfig.GetInstance().levelLoc, level) : I2LocUtil.Get(PartsConfig.GetInstance().unknownLoc);
        if (partCategoryTxt != null)
            partCategoryTxt.text = I2LocUtil.Get(PartsConfig.GetInstance().TypeLoc(partInfo.type));
        if (partRarityTxt != null)
            partRarityTxt.text = I2LocUtil.Get(PartsConfig.GetInstance().RarityLoc(partInfo.rarity));

        if (equippedRoot != null)
        {
            equippedRoot.gameObject.SetActive(isEquipped);
        }
        if (unequippedRoot != null)
        {
            unequippedRoot.gameObject.SetActive(!isEquipped);
        }

        // Visibility follows the equip state, the identify state and whether the feature is
        // visible; being clickable follows whether the feature is unlocked. Equip shows when the
        // part is not equipped but identified, and unequip and level-up show only when equipped.
        // Identify shows only when unidentified and info only when identified. Sell needs an owned
        // instance that is not equipped.
        if (equipBtn != null)
        {
            equipBtn.gameObject.SetActive(!isEquipped && identified && PlayerFeatureExtension.IsVisible(PlayerFeature.UpgradeIdentifyAndEquip));
            equipBtn.interactable = playerAlive && PlayerFeatureExtension.IsUnlocked(PlayerFeature.UpgradeIdentifyAndEquip);
        }
        if (unequipBtn != null)
        {
            unequipBtn.gameObject.SetActive(isEquipped && PlayerFeatureExtension.IsVisible(PlayerFeature.UpgradeIdentifyAndEquip));
            unequipBtn.interactable = playerAlive && PlayerFeatureExtension.IsUnlocked(PlayerFeature.UpgradeIdentifyAndEquip);
        }
        if (levelupBtn != null)
        {
            levelupBtn.gameObject.SetActive(isEquipped && PlayerFeatureExtension.IsVisible(PlayerFeature.UpgradeOthers));
            levelupBtn.interactable = PlayerFeatureExtension.IsUnlocked(PlayerFeature.UpgradeOthers);
        }
        if (identifyBtn != null)
        {
            identifyBtn.gameObject.SetActive(!identified && PlayerFeatureExtension.IsVisible(PlayerFeature.UpgradeIdentifyAndEquip));
            identifyBtn.interactable = PlayerFeatureExtension.IsUnlocked(PlayerFeature.UpgradeIdentifyAndEquip);
        }
        if (infoBtn != null)
        {
            infoBtn.gameObject.SetActive(identified && PlayerFeatureExtension.IsVisible(PlayerFeature.UpgradeInfo));
            infoBtn.interactable = PlayerFeatureExtension.IsUnlocked(PlayerFeature.UpgradeInfo);
        }
        if(sellBtn != null)
        {
            sellBtn.gameObject.SetActive(!isEquipped && partInst != null && PlayerFeatureExtension.IsVisible(PlayerFeature.UpgradeOthers));
            sellBtn.interactable = PlayerFeatureExtension.IsUnlocked(PlayerFeature.UpgradeOthers);
        }

        // The price displays are filled only for an owned instance; on an info-only card they keep
        // their previous values.
        if (levelupPriceDisplay != null && partInst != null)
        {
            levelupPriceDisplay.Fill(partInst.LevelUpPrice(), true);
        }

        if (sellPriceDisplay != null && partInst != null)
        {
            sellPriceDisplay.Fill(partInst.SellPrice());
        }

        // The slot's occupant when it is a different instance; otherwise null, so there is nothing
        // to compare against.
        var otherInst = slotInst == null || slotInst.IsEmpty() || slotInst.part == partInst ? null : slotInst.part;
        var powerColor = powerEqualColor;
        // Both powers are floored before comparing, so 12.9 against 12.1 compares 12 with 12 and
        // keeps the equal colour. An unidentified part or an empty slot also keeps the equal
        // colour, and being equipped overrides all of these.
        if (otherInst != null && identified)
        {
            var thisPower = Mathf.FloorToInt(power);
            var otherPower = Mathf.FloorToInt(otherInst.Power());
            if (thisPower > otherPower)
                powerColor = powerHigherColor;
            else if (otherPower > thisPower)
                powerColor = powerLowerColor;
        }
        if (isEquipped)
        {
            powerColor = equippedColor;
        }

        if (powerValueTxt != null)
        {
            powerValueTxt.text = identified ? Mathf.FloorToInt(power).ToString() : I2LocUtil.Get(PartsConfig.GetInstance().unknownLoc);
            powerValueTxt.color = powerColor;
        }

        if (powerIcon != null)
        {
            powerIcon.sprite = PartsConfig.GetInstance().PowerIcon(partInfo.type);
            powerIcon.color = powerColor;
        }

        // Refreshes only the rows created in Fill, so perk values that changed with the level are
        // redrawn.
        foreach(var perk in perkDisplays)
        {
            perk.UpdateUI();
        }

        // Fires the equipped or unequipped trigger on every refresh, not only when the state
        // changes.
        if (animator != null)
        {
            animator.SetTrigger(isEquipped ? equippedTrigger : unequippedTrigger);
        }
    }

    /// <summary>
    /// An info-only card first creates a level-1 instance from the definition. An owned card
    /// removes its instance from the player's list. In both cases, whatever ShipVisual returns from
    /// detaching the slot is added to the player's parts before the slot takes the new instance.
    /// </summary>
    public void OnEquipBtn()
    {
        if (shipVisual == null)
            return;
        // An owned card has nothing to equip once its instance is gone.
        if (!infoOnly && partInst == null)
            return;

        var pd = PlayerData.Instance;
        if (pd == null)
            return;
        if (slotInst == null)
        {
            Torrobex.Log.Warning("Missing slot for part " + partInfo.id);
            return;
        }
        
        if (infoOnly)
            partInst = PartInstance.NewInstance(partInfo.id, 1);
        else
            pd.parts.Remove(partInst);

        // Detaching comes before assigning the slot, so the old part goes back to the inventory
        // and is not overwritten.
        pd.parts.Add(shipVisual.UnattachPart(slotInst));
        slotInst.part = partInst;
        shipVisual.AttachPart(partInst, slotInst);
        UpdateUI();

        // The parent list is rebuilt for this type so that the swapped instances show in their new
        // places.
        if (parentUI != null)
            parentUI.PopulateList(partInfo.type);

        AudioMgr.Instance.PlaySFX(PartsConfig.GetInstance().equipSound);
        
        var eventBus = EventBus.Instance;
        if (eventBus != null)
            eventBus.PartEquip(partInst);
    }

    /// <summary>
    /// Detaches the visual and clears the slot; an owned instance goes back to the player's part
    /// list. The parent list is not repopulated here.
    /// </summary>
    public void OnUnequipBtn()
    {
        if (shipVisual == null)
            return;
        shipVisual.UnattachPart(slotInst);
        slotInst.part = null;
        if (!infoOnly)
            PlayerData.Instance.parts.Add(partInst);
        UpdateUI();
    }

    /// <summary>
    /// The increment, the event and the sound run inside the callback handed to TryPay. UpdateUI
    /// runs right after the call either way.
    /// </summary>
    private void LevelUp()
    {
        if (partInst == null)
            return;
        PlayerData.Instance.TryPay(partInst.LevelUpPrice(), () =>
        {
            partInst.level += 1;
            var eventBus = EventBus.Instance;
            if (eventBus != null)
                eventBus.PartLevelUp(partInst);
            AudioMgr.Instance.PlaySFX(PartsConfig.GetInstance().upgradeSound);
		});
        UpdateUI();
    }

    public void OnLevelUpPress()
    {
        StartCoroutine(UpgradeCR());
    }

    /// <summary>
    /// Levels up once at once, then keeps levelling while the primary mouse button stays down, the
    /// button stays clickable and the next price is affordable. For example, if the curve gives 4
    /// per second at the current elapsed time, then secondsPerTap is 0.25 and another level-up
    /// fires once 0.25 s has passed since the last one. It uses unscaled time, so time scale does
    /// not change the rate.
    /// </summary>
    private IEnumerator UpgradeCR()
    {
		
        if (levelupBtn == null || !levelupBtn.interactable)
            yield break;
        LevelUp();
        var firstTap = Time.unscaledTime;
        var lastTap = firstTap;
        var playerData = PlayerData.Instance;
        while (levelupBtn != null && levelupBtn.interactable && Input.GetMouseButton(0) && playerData.CanAfford(partInst.LevelUpPrice()))
        {
            var time = Time.unscaledTime;
            var timeSinceFirstTap = time - firstTap;
            var timeSinceTap = time - lastTap;
            var tapsPerSecond = tapAndHoldFrequency.Evaluate(timeSinceFirstTap);
            var secondsPerTap = 1f / tapsPerSecond;
            if (timeSinceTap >= secondsPerTap)
            {
                LevelUp();
                lastTap = Time.unscaledTime;
            }
            // The conditions are checked again on each frame.
            yield return null;
        }
    }

    public void OnDetailBtn()
    {
        UIPartsDetail.Open(partInst, parentUI);
    }

    /// <summary>
    /// Marks the instance identified, opens its detail window, and refreshes both this card and the
    /// parent list.
    /// </summary>
    public void OnIdentifyBtn()
    {
        partInst.identified = true;
        UIPartsDetail.Open(partInst, parentUI);
        UpdateUI();
        if (parentUI != null)
            parentUI.PopulateList(partInfo.type);
        EventBus.Instance.PartIdentify();
        AudioMgr.Instance.PlaySFX(PartsConfig.GetInstance().identifySound);
    }

    /// <summary>
    /// Removes the instance from the inventory, gives the player its sell price, reports the coins,
    /// then rebuilds the parent list for this type.
    /// </summary>
    public void OnSellBtn()
    {
        var pd = PlayerData.Instance;
        pd.parts.Remove(partInst);
        var price = partInst.SellPrice();
        pd.GiveCurrency(price, Vector3.zero, null);
        AnalyticsMgr.Instance.ReportCoinGiven(price);
        AudioMgr.Instance.PlaySFX(PartsConfig.GetInstance().sellSound);

        if (parentUI != null)
            parentUI.PopulateList(partInfo.type);
    }

    /// <summary>
    /// The compare panel is shown only while the compare button is pressed; OnCompareUp hides it
    /// again.
    /// </summary>
    public void OnCompareDown()
    {
        if (compareGroup == null)
            return;
        compareGroup.SetActive(true);
    }

    public void OnCompareUp()
    {
        if (compareGroup == null)
            return;
        compareGroup.SetActive(false);
    }

    /// <summary>
    /// Ignores this card's own instance, which LevelUp already refreshes, and any instance whose
    /// runtime class differs from this card's.
    /// </summary>
    private void OnPartLevelup(PartInstance part)
    {
        if (part == null || partInst == null || part == partInst)
            return;
        
        if (part.GetType() != partInst.GetType())
            return;

        UpdateUI();
    }

    /// <summary>
    /// Only the player's death matters, since it turns off the equip and unequip buttons.
    /// </summary>
    private void OnActorDied(Actor actor, Actor killer, IngameSkill skill, bool forced)
    {
        if (actor.Type != ActorType.Player)
            return;

        UpdateUI();
    }

    /// <summary>
    /// A respawn brings the player back to life, so the buttons gated on being alive are refreshed.
    /// </summary>
    private void OnPlayerRespawned(bool revive)
    {
        UpdateUI();
    }
}
