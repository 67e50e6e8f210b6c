/*
 * Splash startup, run as a coroutine: it initialises standalone resources and starts the async
 * loader, then waits for an animation event to call OnClose. After that it starts the loading
 * display and initialises the Android listener, VungleMgr and a persistent message handler.
 * Analytics start only once EventBus.Instance exists, which is checked once per frame.
 */
using UnityEngine;
using Torrobex.Game;

using I2_LocalizationController = I2.Loc.LocalizationController;
using System.Collections;

public class UISplash : MonoBehaviour
{
    [SerializeField]
    InfoClip sfx = null;

    [SerializeField]
    UILoading uiLoading = null;

    bool wantClose = false;
    
    //_____________________________________________________________________________________________
    private IEnumerator Start()
    {
        Util.InitStandaloneRes();
        AsyncLoader.Instance.Load();
        // Yields one frame at a time until OnClose sets wantClose, so the splash animation
        // controls when loading continues.
        while (!wantClose)
        {
            yield return null;
        }
        if (uiLoading != null)
        {
            uiLoading.DoLoading();
        }

        HSAndroid.InitializeListener();
        VungleMgr.Initialize();
        SetupBfgMessageHandler();

        //wait for EventBus to appear
        while (EventBus.Instance == null)
        {
            yield return null;
        }

        AnalyticsMgr.Initialize();
    }

    //_____________________________________________________________________________________________
    public void OnAnimEvtAlpaca()
    {
        AudioMgr.Instance.PlaySFX(sfx);
    }

    //_____________________________________________________________________________________________
    public void OnClose()
    {
        wantClose = true;
    }

	//_____________________________________________________________________________________________
	private void SetupBfgMessageHandler()
	{
		// The handler lives on its own GameObject, and DontDestroyOnLoad keeps it across scene
		// loads after the splash is gone.
		GameObject handlerObject = new GameObject("UnityMessageHandler");

		handlerObject.AddComponent<UnityMessageHandler>();

		DontDestroyOnLoad(handlerObject);
	}

}
