/*
 * Login prompt. Login starts polling for authentication and then presents either the profile or
 * the sign-in screen. Once authenticated, it initializes the cloud system and closes. Later closes
 * the prompt and shows a localized OK box. Start marks the prompt as seen, and CaptainsLogSystem
 * stays suppressed from Login until the prompt is destroyed.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Torrobex.Game;

public class UILoginPrompt : MonoBehaviour {

    public static string uiName = "UILoginPrompt";

    [SerializeField]
    string connectLaterPopupTitle, connectLaterPopupMessage;


    public static Canvas Open()
    {
        return UIMgr.Open(uiName, false);
    }

    public void Login()
    {
        // The poll starts before either screen is presented, so the prompt closes after
        // authentication whichever path is taken.
        StartCoroutine(WaitUntilAuthenticated());
        CaptainsLogSystem.Suppress();
        if (bfgRave.isAuthenticated())
        {
            bfgRave.presentProfile();
        }
        else
        {
            bfgRave.presentSignIn();
        }
    }

    public void Later()
    {
        UIMgr.Close(uiName);
        var msgText = I2LocUtil.Get(connectLaterPopupMessage);
        var titleText = I2LocUtil.Get(connectLaterPopupTitle);
        UIMsgBoxOK.Open(msgText, titleText, UIMsgBoxOK.Type.POSITIVE, () => { });
    }

    void Start()
    {
        PlayerData.Instance.loginPromptSeen = true;
    }

    void OnDestroy()
    {
        CaptainsLogSystem.Allow();
    }

    IEnumerator WaitUntilAuthenticated() {
        while (!bfgRave.isAuthenticated())
        {
            // Real-time waiting keeps polling even while Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.25f);
        }
        Debug.Log("Cloud Initialise.");
        CloudSystem.InitializeCloud((status) => {
            CloudSystem.OnGiveIncentive();
        });

        UIMgr.Close(UILoginPrompt.uiName);
    }
}
