/*
 * Open stores the cloud save and the two callbacks in static fields, then opens the screen by
 * name. Start fills the local column from PlayerData.Instance and the cloud column from the stored
 * cloud save, each through Fill, which formats the numbers and passes each text to SetText. Either
 * button hands its stored callback to Choose, which clears both callbacks and closes the screen
 * before running the one it was given. Because the state is static, Open must run before the
 * screen starts, and a later Open replaces whatever an earlier one stored.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the player choose between the save on this device and the one in the cloud, showing the
/// progress of each side by side. The cloud data and both choices are handed over statically.
/// </summary>
public class UIDataConflict : MonoBehaviour
{
    public static string uiName = "UIDataConflict";

    /// <summary>
    /// Static so that the static Open can pass these values on to the instance's Start and button
    /// handlers.
    /// </summary>
    static FakePlayerData cloudData = null;
    static System.Action onUseCloud = null;
    static System.Action onUseLocal = null;

    /// <summary>
    /// One column of the comparison; any of its texts can be left unassigned in the inspector,
    /// because SetText skips nulls.
    /// </summary>
    [System.Serializable]
    public class SaveTexts
    {
        public Text levelTxt;
        public Text xpLevelTxt;
        public Text coinsTxt;
        public Text gemsTxt;
        public Text crownsTxt;
        public Text saveTimeTxt;
    }

    [SerializeField]
    SaveTexts localTexts = null;

    [SerializeField]
    SaveTexts cloudTexts = null;

    //_____________________________________________________________________________________________
    public static void Open(FakePlayerData cloud, System.Action useCloudAct, System.Action useLocalAct)
    {
        cloudData = cloud;
        onUseCloud = useCloudAct;
        onUseLocal = useLocalAct;
        Torrobex.Game.UIMgr.Open(uiName);
    }

    //_____________________________________________________________________________________________
    void Start()
    {
        // With no local player data, the local column keeps whatever the prefab shows.
        var local = PlayerData.Instance;
        if (local != null)
        {
            // Stored game levels are zero-based and shown one-based.
            Fill(localTexts, local.GetCurrentGameLevel() + 1, local.xp.level,
                local.currency.GetAmount(CcyType.Coins), local.currency.GetAmount(CcyType.Gems),
                local.currency.GetAmount(CcyType.Crowns), local.lastSaveTime);
        }

        // A null cloud save leaves the cloud column unchanged; when there is one, its level is
        // shifted by one as well, so a stored level of 4 shows as 5.
        if (cloudData != null)
        {
            Fill(cloudTexts, cloudData.GetCurrentGameLevel() + 1, cloudData.xp.level,
                cloudData.currency.GetAmount(CcyType.Coins), cloudData.currency.GetAmount(CcyType.Gems),
                cloudData.currency.GetAmount(CcyType.Crowns), cloudData.lastSaveTime);
        }
    }

    //_____________________________________________________________________________________________
    void Fill(SaveTexts texts, int level, int xpLevel, int coins, int gems, int crowns, System.DateTime saveTime)
    {
        // A column that is not assigned is skipped as a whole.
        if (texts == null)
        {
            return;
        }

        SetText(texts.levelTxt, level.ToString());
        SetText(texts.xpLevelTxt, xpLevel.ToString());
        SetText(texts.coinsTxt, coins.ToString());
        SetText(texts.gemsTxt, gems.ToString());
        SetText(texts.crownsTxt, crowns.ToString());
        // The invariant culture keeps the date format the same whatever the device's locale is.
        SetText(texts.saveTimeTxt, saveTime.ToString(CultureInfo.InvariantCulture));
    }

    //_____________________________________________________________________________________________
    void SetText(Text txt, string value)
    {
        if (txt != null)
        {
            txt.text = value;
        }
    }

    //_____________________________________________________________________________________________
    public void OnUseCloudBtn()
    {
        Choose(onUseCloud);
    }

    //_____________________________________________________________________________________________
    public void OnUseLocalBtn()
    {
        // After a first choice both callbacks are null, so a second tap only closes the screen
        // again.
        Choose(onUseLocal);
    }

    //_____________________________________________________________________________________________
    /// <summary>
    /// Both choices are cleared first, so only one of them ever runs for this conflict.
    /// </summary>
    void Choose(System.Action act)
    {
        onUseCloud = null;
        onUseLocal = null;
        Torrobex.Game.UIMgr.Close(uiName);

        // A null callback still clears both choices and closes the screen.
        if (act != null)
        {
            act();
        }
    }
}
