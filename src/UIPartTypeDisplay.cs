/*
 * Shows one tab for a part type: localized titles and icons from the parts config, and active or
 * inactive roots. Two notification markers are recomputed every frame. Fill sets the type and
 * callback and syncs the Toggle. OnEnabled swaps the roots when the state changes and, on turning
 * on, passes the type to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;

public class UIPartTypeDisplay : MonoBehaviour
{
    [SerializeField] private Text[] titleTxts = null;
    [SerializeField] private Image[] titleIcons = null;
    [SerializeField] private GameObject activeRoot = null;
    [SerializeField] private GameObject inactiveRoot = null;
    [SerializeField] private GameObject notificationRoot = null;
    [SerializeField] private GameObject upgradeNotificationRoot = null;

    private Toggle toggle = null;
    private Action<PartType> onEnableAct;
    private PartType partType;

    /// <summary>
    /// Remembers the last applied state so that repeated calls with the same value do nothing.
    /// </summary>
    private bool wasEnabled = false;

    private void Awake()
    {
        toggle = GetComponent<Toggle>();
    }

    /// <summary>
    /// The new-parts marker needs unseen parts of this type; the upgrade marker needs an upgradable
    /// slot of this type. Both also need the Upgrade feature plus the matching sub-feature to be
    /// unlocked.
    /// </summary>
    private void Update()
    {
        if(notificationRoot != null)
            notificationRoot.SetActive(PlayerData.Instance.parts.HasNewInType(partType) && PlayerFeatureExtension.IsUnlocked(PlayerFeature.Upgrade) && PlayerFeatureExtension.IsUnlocked(PlayerFeature.UpgradeIdentifyAndEquip));
        if (upgradeNotificationRoot != null)
            upgradeNotificationRoot.SetActive(PlayerData.Instance.ship.shipBase.CanUpgradeType(partType) && PlayerFeatureExtension.IsUnlocked(PlayerFeature.Upgrade) && PlayerFeatureExtension.IsUnlocked(PlayerFeature.UpgradeOthers));
    }

    public void Fill(PartType type, bool isEnabled, Action<PartType> onEnable)
    {
        partType = type;

        onEnableAct = onEnable;
        if(toggle != null)
        {
            toggle.isOn = isEnabled;
            // Set to the opposite value so that the next call passes its guard. For example,
            // isEnabled true gives wasEnabled false, so OnEnabled(true) applies the roots and
            // fires the callback.
            wasEnabled = !isEnabled;
            OnEnabled(isEnabled);
        }
        if(titleTxts != null)
        {
            foreach(var txt in titleTxts)
            {
                txt.text = I2LocUtil.Get(PartsConfig.GetInstance().TypeLoc(type));
            }
        }
        if (titleIcons != null)
        {
            foreach (var icon in titleIcons)
            {
                icon.sprite = PartsConfig.GetInstance().TypeIcon(type);
            }
        }
    }

    public void OnEnabled(bool enable)
    {
        if (wasEnabled == enable)
            return;

        wasEnabled = enable;
        if(activeRoot != null)
        {
            activeRoot.SetActive(enable);
        }
        if (inactiveRoot != null)
        {
            inactiveRoot.SetActive(!enable);
        }

        if(enable && onEnableAct != null)
        {
            onEnableAct(partType);
        }
    }
}
