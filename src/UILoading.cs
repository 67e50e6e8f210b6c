/*
 * Loading screen. Start picks either the prestige text or the loading text and shuffles the tip
 * keys. DoLoading runs a coroutine that, in a fixed order, logs in, sets up contacts, tutorial,
 * player data and autosave, fills the prefab pool, loads configs and the UI list, and then loads
 * nextScene. Each stage covers its own slice of the progress bar. UpdateProgress also swaps the
 * tip text each time progress passes another interval.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Torrobex.Game;

public class UILoading : MonoBehaviour
{
    [SerializeField]
    UIProgressBar bar;

    [SerializeField]
    string nextScene;

	[SerializeField]
	Text prestigeTxt;

	[SerializeField]
	Text loadingTxt;

	[SerializeField]
	List<string> loadingTxtLocs;
    [SerializeField]
	[Tooltip("E.g. 0.1 means change text every 10%")]
    float loadingTxtChangeInterval = 0.1f;

	List<string> shuffledTxts = new List<string>();

	/// <summary>
	/// Static, so a value set before this scene loads is the one Start reads.
	/// </summary>
	public static bool showPrestige;

    void Start()
    {
		if (prestigeTxt != null)
		{
			prestigeTxt.gameObject.SetActive(showPrestige);
		}

		if(loadingTxt != null)
		{
			loadingTxt.gameObject.SetActive(!showPrestige);
		}

		shuffledTxts.Clear();
		shuffledTxts.AddRange(loadingTxtLocs);
		// Shuffled once per screen. UpdateProgress then walks the shuffled list by progress
		// bucket.
		shuffledTxts.Shuffle();
    }

    public void DoLoading()
    {
        StartCoroutine(DoLoadingCR());
    }

    IEnumerator DoLoadingCR() {
        yield return new WaitForSeconds(1f);

        // Stage weights are 0.05 three times, then 0.35, 0.40 and 0.10, which adds up to 1.0.
        float overallProgress = 0;

        UpdateProgress(overallProgress + 0.05f);
        overallProgress += 0.05f;

        yield return null;

        bfgRave.performCrossAppLogin();

        yield return null;

        ContactMgr.Instance.InitContacts();

        UpdateProgress(overallProgress + 0.05f);
        overallProgress += 0.05f;

        yield return null;

        TutorialLauncher.Current.Init();

        UpdateProgress(overallProgress + 0.05f);
        overallProgress += 0.05f;

        yield return null;

        PlayerData.Instance.Load();
        AsyncLoader.Instance.StartPlayerDataAutosave();

        // The lambda reads overallProgress, which only grows after this coroutine finishes. So x
        // from 0 to 1 maps to 0.15 to 0.50.
        yield return PrefabPool.InitFromConfigCR(this, true, (x) => UpdateProgress(overallProgress + 0.35f * x));
        
        overallProgress += 0.35f;

        LoadConfigs();

        yield return StartCoroutine(UIListConfig.Instance.LoadAsyncCR((x) => UpdateProgress(overallProgress + 0.40f * x)));

        overallProgress += 0.40f;

        var sceneMgr = SceneMgr.Instance;
        sceneMgr.Load(nextScene);

        // Scene progress fills the last 0.1, from 0.90 to 1.0, and is polled once per frame.
        while (sceneMgr.IsLoading())
        {
            UpdateProgress(overallProgress + 0.1f * sceneMgr.GetProgress());
            yield return null;
        }
    }

    void UpdateProgress(float progress)
    {
        if (bar != null)
        {
            bar.SetProgress(progress);
        }
        if (loadingTxt != null && loadingTxtChangeInterval > 0f)
        {
            // Each interval of progress selects the next tip. With interval 0.1, 5 tips and
            // progress 0.62, the bucket is 6 and the index is 6 % 5 = 1.
            var idx = (int)(progress / loadingTxtChangeInterval) % shuffledTxts.Count;
            loadingTxt.text = I2LocUtil.Get(shuffledTxts[idx]);
        }
    }

    void LoadConfigs()
    {
        AllCurrencyConfigs.GetInstance();
        ChestTiersConfig.GetInstance();
        CrewConfig.GetInstance();
    }
}
