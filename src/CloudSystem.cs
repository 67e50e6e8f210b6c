/*
 * Keeps the player's save in step with a remote server over HTTP, with one shared instance sending
 * create (POST), load (GET) and save (PUT) requests. InitializeCloud tries Create first and falls
 * back to Load when Create reports false. Later saves, triggered by level-ups, purchases, crew
 * unlocks or stage changes, go through OnSave to SaveToCloud, but only once initialization has
 * run. The isLocked flag is set while a request or conflict dialog is pending, and IsCloudEnabled
 * reads false while it is set, so overlapping requests are refused. When Load finds a newer cloud
 * save, an empty local sync time or a session mismatch, it opens a conflict dialog and then pushes
 * the chosen data back with a forced save; a separate coroutine grants a one-time login chest once
 * the dialog and any request are done.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using Torrobex.Game;

public class CloudSystem : MonoBehaviour
{
    /// <summary>
    /// The first CloudSystem to run Awake claims this; later ones leave it alone, and it is cleared
    /// only when that same object is destroyed.
    /// </summary>
    private static CloudSystem instance;
    /// <summary>
    /// Set just before a request is sent and cleared when its response, or the conflict dialog it
    /// opened, is handled; while true, Load, SaveToCloud and Create refuse at once and call back
    /// false.
    /// </summary>
    private bool isLocked = false;
    /// <summary>
    /// Set in InitializeCloud's Create callback whatever the outcome; OnSave does nothing until it
    /// is true, and OnNextStage uses it to choose between saving and initializing.
    /// </summary>
    private bool isInitialized = false;

    /// <summary>
    /// PlayerPrefs flag: set to 1 after a successful Create and reset to 0 when Load or SaveToCloud
    /// get a 404, so the next Create posts again instead of returning early.
    /// </summary>
    private const string PREFS_HASCREATED = "HasCalledCreate";

    private static System.Action<bool> sOnFinishLoading;
    private static System.Action<bool> sOnIncentiveReceived;

    // ---------------------------------------------
    // CLASS: CloudSystem
    // ---------------------------------------------
    // PUBLIC
    // ---------------------------------------------

    public static CloudSystem Instance
    {
        get
        {
            return instance;
        }
    }

    public void Awake()
    {
        if (instance == null) instance = this;
    }

    public void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public bool IsLocked
    {
        get { return isLocked; }
    }

    public bool IsCloudEnabled
    {
        get
        {
            // Both conditions must hold: saving must be allowed by PlayerData and no request or
            // conflict may be pending on this instance.
            return !isLocked && PlayerData.isSaveEnabled;
        }
    }

    // ---------------------------------------------
    // INITIALIZATION
    // ---------------------------------------------

    void Start()
    {
        // Only the registered instance survives scene loads; a duplicate stays tied to its scene.
        if (instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }

        EventBus eb = EventBus.Instance;
        // If no EventBus exists yet when Start runs, no handlers are added, and the automatic
        // saves on level-up, purchase and crew unlock do not happen.
        if (eb == null) return;

        // The handlers are static, so Start on any instance adds the same static methods.
        eb.OnPlayerLevelUp += OnPlayerLevelUp;
        eb.OnStoreItemPurchased += OnStoreItemPurchased;
        eb.OnCrewUnlocked += OnCrewUnlocked;

        isLocked = false;
    }

    void OnDisable()
    {
        EventBus eb = EventBus.Instance;
        if (eb == null) return;

        // C# removes a subscription whose delegate has the same method and target, so these
        // match the ones added in Start.
        eb.OnPlayerLevelUp -= OnPlayerLevelUp;
        eb.OnStoreItemPurchased -= OnStoreItemPurchased;
        eb.OnCrewUnlocked -= OnCrewUnlocked;
    }

    // ---------------------------------------------
    // ICLOUD Main Functions
    // ---------------------------------------------

    //============================================================
    public void Load(System.Action<bool> callback, bool isConflict = false)
    {
        // See what's going on with the bridge object and other vital checks.
        if (!IsCloudEnabled)
        {
            Debug.LogWarning("Issue: Cloud is disabled.");
            callback(false);
            return;
        }

        if (!bfgRave.isAuthenticated())
        {
            Debug.LogWarning("Issue: No auth.");
            callback(false);
            return;
        }

        // From here the lock is held; each branch of the response handler releases it, except the
        // conflict path, which leaves release to the dialog's choice or to OnCloseDataConflictCR.
        var raveId = bfgRave.currentRaveId();
        isLocked = true;

        string uriParams = string.Empty;
        // The last_sync query is sent only when a sync time is stored; an empty one also forces
        // the conflict dialog further down.
        if (!string.IsNullOrEmpty(PlayerData.Instance.lastSyncTimeStr))
        {
            // Escaped so any reserved characters in the stored value cannot break the query
            // string.
            uriParams = string.Format("?last_sync={0}", Uri.EscapeDataString(PlayerData.Instance.lastSyncTimeStr));
        }

        var raveApiConfig = Torrobex.API.PlatformConfig.Instance;

        var authHeaderFmt = "{0}:{1}";
        var url = string.Format("player/{0}/", raveId);
        var baseUrl = raveApiConfig.TorrobexURL;
        // HTTP Basic credentials: the base64 of "username:password" from the platform config,
        // built the same way in SaveToCloud and Create.
        var authHeaderVal
            = string.Format("Basic {0}",
                Convert.ToBase64String(
                    System.Text.Encoding.ASCII.GetBytes(
                        string.Format(authHeaderFmt, raveApiConfig.Username, raveApiConfig.Password))));
        // A GET carries no body, so this is a zero-length array.
        var payload = System.Text.Encoding.UTF8.GetBytes(string.Empty);

        // Init
        var req = new Flight.Utils.Request("GET", baseUrl + url + uriParams, payload);
        req.AddHeader("Content-Type", "application/json");
        req.AddHeader("Authorization", authHeaderVal);

        // Action at end
        req.Send((request) =>
        {
            var resp = request.response;
            if (resp == null)
            {
                Debug.LogWarning("Load cloud file failed: Server didn't respond.");
                isLocked = false;
                callback(false); // failed
                return;
            }
            else if (resp.status == 404)
            {
                Debug.LogWarning("Load cloud file failed: Cannot be found.");
                // No record for this id, so the created flag is reset and the next Create call
                // posts a new one.
                PlayerPrefs.SetInt(PREFS_HASCREATED, 0);
                isLocked = false;
                callback(false); // failed
                return;
            }
            else if (resp.status != 200)
            {
                Debug.LogWarning(string.Format("Load cloud file failed: Server returned {0}\nIt says: ", resp.status));
                Debug.LogWarning(resp.message);
                isLocked = false;
                callback(false); // failed
                return;
            }
            else
            {

                // A body that is not a JSON object becomes an empty dictionary, which ends in the
                // "No save data" failure below.
                Dictionary<string, object> respDict = Json.Deserialize(resp.Text) as Dictionary<string, object> ?? new Dictionary<string, object>();

                var savekey = "save_data";
                var detailKey = "detail";
                if (respDict.ContainsKey(detailKey))
                {
                    var val = respDict[detailKey];
                    // A session mismatch marks a conflict even when the save times would otherwise
                    // keep the local data.
                    if (val is string && (val as string) == "Session mismatch error.")
                    {
                        Debug.Log(string.Format("Conflict triggered due to session mismatch."));
                        Debug.Log("last_sync is " + uriParams);
                        isConflict = true;
                    }
                }

                // save_data must be a string of serialized player JSON; if it is missing or of
                // another type, the load counts as failed.
                if (respDict.ContainsKey(savekey) && respDict[savekey] is string)
                {
                    var val = respDict[savekey];
                    if (val is string)
                    {
                        var cloudJsonString = val as string;

                        // Create fake for feedback
                        var fakePlayerData = new FakePlayerData();
                        fakePlayerData.FromJsonOverwrite(cloudJsonString);
                        fakePlayerData.OnAfterDeserialize();

                        // Compare times to see which save is most recent
                        if (fakePlayerData.lastSaveTime > PlayerData.Instance.lastSaveTime ||
                            PlayerData.Instance.lastSyncTimeStr == string.Empty ||
                            isConflict == true)
                        {
                            if (fakePlayerData.lastSaveTime > PlayerData.Instance.lastSaveTime)
                            {
                                Debug.Log(string.Format("Conflict triggered due to save time. Now resolving."));
                            }
                            if (PlayerData.Instance.lastSyncTimeStr == string.Empty)
                            {
                                Debug.Log(string.Format("Conflict triggered due to empty sync time. Now resolving."));
                            }
                            if (isConflict == true)
                            {
                                Debug.Log(string.Format("Conflict triggered by force. Now resolving."));
                            }

                            Coroutine closeConflictCR = null;
                            // Open takes the cloud data to display, then the action for choosing
                            // the cloud save, then the action for choosing the local save.
                            UIDataConflict.Open(
                                fakePlayerData,
                                () =>
                                {
                                    Debug.Log("Using Cloud Save.");
                                    // The cloud JSON replaces the live data and is written locally
                                    // before the forced push, so the server and this device end
                                    // with the same data and a fresh sync time.
                                    PlayerData.Instance.LoadCloud(cloudJsonString);
                                    PlayerData.Instance.Save();
                                    StopCoroutine(closeConflictCR);
                                    // The lock is cleared before SaveToCloud because that method
                                    // refuses while locked; it sets the lock again itself.
                                    isLocked = false;
                                    SaveToCloud((bool status) =>
                                    {
                                        callback(status);
                                        // Raised after the caller's callback so listeners can
                                        // refresh from the replaced data.
                                        EventBus.Instance.PlayerDataReloaded();
                                    }, true);
                                },
                                () =>
                                {
                                    Debug.Log("Using Local Save.");
                                    StopCoroutine(closeConflictCR);
                                    isLocked = false;
                                    // A forced save overwrites the server copy with the local
                                    // data, and its result goes straight to the caller.
                                    SaveToCloud(callback, true);
                                });

                            // Clears the lock once the conflict dialog has opened and then closed
                            // with no choice made; a choice stops it, as its forced save holds the
                            // lock until answered. If the dialog never opens, this keeps waiting.
                            closeConflictCR = StartCoroutine(OnCloseDataConflictCR());
                        }
                        else
                        {
                            // The local save is at least as recent and a sync time is known, so
                            // nothing changes locally and the load counts as a success.
                            Debug.Log(string.Format("Conflict not triggered."));
                            isLocked = false;
                            callback(true);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Load cloud file failed: No save data.");
                    isLocked = false;
                    callback(false); // failed
                }
            }
        });
    }

    /// <summary>
    /// The two waits run in order: without the first, the check for a closed dialog would pass at
    /// once, before the dialog has appeared.
    /// </summary>
    private IEnumerator OnCloseDataConflictCR()
    {
        yield return new WaitUntil(() => { return Torrobex.Game.UIMgr.IsOpen(UIDataConflict.uiName); });
        yield return new WaitUntil(() => { return !Torrobex.Game.UIMgr.IsOpen(UIDataConflict.uiName); });
        isLocked = false;
    }

    //============================================================
    public void SaveToCloud(System.Action<bool> callback, bool isForced = false)
    {
        // See what's going on with the bridge object and other vital checks.
        if (!IsCloudEnabled)
        {
            Debug.LogWarning("Issue: Cloud is disabled.");
            callback(false);
            return;
        }

        if (!bfgRave.isAuthenticated())
        {
            Debug.LogWarning("Issue: No auth.");
            callback(false);
            return;
        }

        var raveId = bfgRave.currentRaveId();
        // The local copy is written before the same data is serialized for upload.
        isLocked = true;
        PlayerData.Instance.Save(); // Call native generic save

        var authHeaderFmt = "{0}:{1}";


        Dictionary<string, object> d = new Dictionary<string, object>();
        d["save_data"] = PlayerData.Instance.ToJson();
        // Sends the sync time this device last received; a "Session mismatch error." reply below
        // is answered by loading from the cloud.
        d["last_sync"] = PlayerData.Instance.lastSyncTimeStr;
        // Sent as the string "true" on the saves made after a conflict is settled; a mismatch
        // reply to a forced save counts as a failure rather than starting another load.
        if (isForced) d["force"] = "true";

        var raveApiConfig = Torrobex.API.PlatformConfig.Instance;

        var url = string.Format("player/{0}/", raveId);
        var baseUrl = raveApiConfig.TorrobexURL;
        var authHeaderVal
            = string.Format("Basic {0}",
                Convert.ToBase64String(
                    System.Text.Encoding.ASCII.GetBytes(
                        string.Format(authHeaderFmt, raveApiConfig.Username, raveApiConfig.Password))));
        var payload = System.Text.Encoding.UTF8.GetBytes(Json.Serialize(d));

        // Init
        var req = new Flight.Utils.Request("PUT", baseUrl + url, payload);
        req.AddHeader("Content-Type", "application/json");
        req.AddHeader("Authorization", authHeaderVal);

        // Action at end
        req.Send((request) =>
        {
            var resp = request.response;
            if (resp == null)
            {
                Debug.LogWarning("Save cloud file failed: Server didn't respond.");
                // Other branches call the callback without a null check, so callers should always
                // pass one.
                if (callback != null)
                {
                    callback(false);    // failed
                }
                isLocked = false;
                return;
            }
            else if (resp.status == 404)
            {
                Debug.LogWarning("Save cloud file failed: Does not exist.");
                PlayerPrefs.SetInt(PREFS_HASCREATED, 0);
                isLocked = false;
                callback(false);    // failed
                return;
            }
            else if (resp.status != 200)
            {
                Debug.LogWarning(string.Format("Save cloud file failed: Server returned {0}\nIt says: ", resp.status));
                Debug.LogWarning(resp.message);
                isLocked = false;
                callback(false);    // failed
                return;
            }
            else
            {

                Dictionary<string, object> respDict = Json.Deserialize(resp.Text) as Dictionary<string, object> ?? new Dictionary<string, object>();

                var detailKey = "detail";
                var syncKey = "last_sync";
                if (respDict.ContainsKey(detailKey) &&
                    ((respDict[detailKey] as string) == "Session mismatch error."))
                {
                    if (isForced)
                    {
                        Debug.LogWarning(string.Format("Illegal state (Server issue). Session mismatch should not happen on force"));
                        isLocked = false;
                        callback(false);
                        return;
                    }

                    Debug.LogWarning(string.Format("Session mismatch. Loading cloud to trigger conflict."));
                    Debug.Log(d["last_sync"] + " is synctime");
                    // The lock is released first because Load refuses while locked; Load gets the
                    // same callback with isConflict true, so any cloud save it receives opens the
                    // dialog.
                    isLocked = false;
                    Load(callback, true);
                    return;
                }
                else if (respDict.ContainsKey(detailKey) &&
                    ((respDict[detailKey] as string) == "Player save data updated."))
                {
                    if (respDict.ContainsKey(syncKey))
                    {
                        Debug.Log(string.Format("Save Success! Updating local data sync time."));

                        // The new sync time is stored and saved locally so the next load or save
                        // sends it.
                        PlayerData.Instance.lastSyncTimeStr = respDict[syncKey] as string;
                        PlayerData.Instance.Save();
                        Debug.Log(PlayerData.Instance.lastSyncTimeStr + " is synctime");
                        isLocked = false;
                        callback(true);    // succeed
                        return;
                    }
                    else
                    {
                        Debug.LogWarning(string.Format("Illegal state (Server issue). sync key cannot be found."));
                        isLocked = false;
                        callback(false);    // failed
                        return;
                    }
                }
                else
                {
                    // A 200 reply with any other detail still counts as a failure.
                    Debug.Log(string.Format("Save: Other response."));
                    isLocked = false;
                    callback(false);    // failed
                }
            }
        });
    }
    //============================================================
    public void Create(System.Action<bool> callback)
    {
        // See what's going on with the bridge object and other vital checks.
        if (!IsCloudEnabled)
        {
            Debug.Log("Issue: Cloud is disabled.");
            callback(false);
            return;
        }

        if (!bfgRave.isAuthenticated())
        {
            Debug.Log("Issue: No auth.");
            callback(false);
            return;
        }

        // With the flag at 1 no POST is made; the false result tells InitializeCloud to load
        // instead.
        if (PlayerPrefs.GetInt(PREFS_HASCREATED, 0) == 1)
        {
            Debug.Log("Has already created.");
            
            // No need to flag this as a failure. Just make sure to Load when this returns false.
            callback(false);    // Successful; but state is wrong.
            return;
        }

        var raveId = bfgRave.currentRaveId();

        var raveApiConfig = Torrobex.API.PlatformConfig.Instance;

        isLocked = true;
        PlayerData.Instance.Save(); // Call native generic save
        Dictionary<string, object> d = new Dictionary<string, object>();
        d["save_data"] = PlayerData.Instance.ToJson();
        // The id goes in the body because the URL is the bare "player/" path rather than a
        // per-player one.
        d["rave_id"] = raveId;

        var authHeaderFmt = "{0}:{1}";
        
        var url = "player/";
        var baseUrl = raveApiConfig.TorrobexURL;
        var authHeaderVal
            = string.Format("Basic {0}", 
                Convert.ToBase64String(
                    System.Text.Encoding.ASCII.GetBytes(
                        string.Format(authHeaderFmt, raveApiConfig.Username, raveApiConfig.Password))));
        var payload = System.Text.Encoding.UTF8.GetBytes(Json.Serialize(d));
        
        // Init
        var req = new Flight.Utils.Request("POST", baseUrl + url, payload);
        req.AddHeader("Content-Type", "application/json");
        req.AddHeader("Authorization", authHeaderVal);

        // Action at end
        req.Send((request) =>
        {
            var resp = request.response;
            if (resp == null)
            {
                Debug.LogWarning("Create cloud file failed: Server didn't respond.");
                isLocked = false;
                if (callback != null)
                {
                    callback(false);    // failed
                }
                return;
            }
            else if (resp.status == 400)
            {
                // The created flag is not set here, so a later Create posts again and gets the
                // same reply before falling back to Load.
                Debug.LogWarning("Create cloud file failed: Already exists.");
                isLocked = false;
                callback(false);    // failed
                return;
            }
            else if (resp.status != 201)
            {
                Debug.LogWarning(string.Format("Create cloud failed: Server returned {0}\nIt says: ", resp.status));
                Debug.LogWarning(resp.message);
                isLocked = false;
                if (callback != null)
                {
                    callback(false);    // failed
                }
                return;
            }
            else
            {

                Dictionary<string, object> respDict = Json.Deserialize(resp.Text) as Dictionary<string, object> ?? new Dictionary<string, object>();

                var syncKey = "last_sync";
                if (respDict.ContainsKey(syncKey))
                {
                    Debug.Log(string.Format("Create Success! Updating local data sync time."));
                    
                    PlayerData.Instance.lastSyncTimeStr = respDict[syncKey] as string;
                    PlayerData.Instance.Save();
                    
                    Debug.Log(PlayerData.Instance.lastSyncTimeStr + " is synctime created");
                    isLocked = false;
                    // The flag is set only after a sync time has been stored, so a reply without
                    // one leaves Create able to retry.
                    PlayerPrefs.SetInt(PREFS_HASCREATED, 1);
                    callback(true);    // success
                    return;
                }
                else
                {
                    Debug.LogWarning(string.Format("Create: Illegal state (Server issue). sync key cannot be found."));
                    isLocked = false;
                    callback(false);    // failed
                    return;
                }
            }
        });
    }

    // ---------------------------------------------
    // ICLOUD Static Functions
    // ---------------------------------------------
    public static void InitializeCloud(System.Action<bool> callback)
    {
        // This check is to prevent a scenario where 
        // PlayerData.Instance.IsFresh == true -> Clear()
        if (!PlayerData.Exists()) return;

        if (CloudSystem.Instance != null)
        {
            CloudSystem.Instance.Create(delegate (bool status)
            {
                // Marked initialized whether Create succeeded or not, so OnSave starts pushing
                // after this first attempt even if the following Load fails.
                CloudSystem.Instance.isInitialized = true;

                if (!status)
                {
                    CloudSystem.Instance.Load(delegate (bool loaded)
                    {
                        if (loaded)
                        {
                            Debug.Log("Load Success.");
                        }

                        // Reports false after the Load whatever its result; only a successful
                        // Create reports true.
                        callback(false);    // So that the native generic creation triggerse too.
                    }, false);
                }
                else
                {
                    Debug.Log("Create Success.");
                    callback(true);
                }
            });

         }
    }

    public static void OnSave()
    {
        if (!PlayerData.Exists()) return;

        if (CloudSystem.Instance != null)
        {
            // Saves are skipped until InitializeCloud has run its first Create attempt; the result
            // is only logged.
            if (!Instance.isInitialized)
            {
                return;
            }
            
            CloudSystem.Instance.SaveToCloud(delegate (bool success)
            {
                Debug.Log("Save " + success.ToString());
            }, false);
        }
    }

    public static void OnPlayerLevelUp()
    {
        // Levelup, Honor increment, and reputation increment can be triggered when starting a match
        // We need to save in such a scenario
        CloudSystem.OnSave();
    }

    public static void OnStoreItemPurchased(StoreItemInfo info)
    {
        // The purchased item and the unlocked crew are not used; each of these events leads to the
        // same save.
        CloudSystem.OnSave();
    }

    public static void OnCrewUnlocked(PlayerCrew crew)
    {
        CloudSystem.OnSave();
    }

    public static void OnNextStage()
    {
        if (CloudSystem.Instance != null)
        {
            if (CloudSystem.Instance.isInitialized)
            {
                CloudSystem.OnSave();
            }
            else
            {
                // Before initialization, reaching a new stage starts it instead of saving, and the
                // result is ignored.
                CloudSystem.InitializeCloud(delegate (bool status)
                {
                });
            }
        }
    }

    // Called by native generic save
    public static void OnGiveIncentive()
    {
        // With no instance the incentive is skipped, and nothing retries it.
        if (CloudSystem.Instance != null)
        {
            Instance.GiveIncentive();
        }
    }

    public void GiveIncentive()
    {
        StartCoroutine(GiveIncentiveCR());
    }

    private IEnumerator GiveIncentiveCR()
    {
        // Granted once: the flag is set only after the chest has been handed to the event bus.
        if (!PlayerData.Instance.currency.hasReceivedLoginGems)
        {
            // wait for this conflicting UI to disappear
            while (UIMgr.IsOpen(UIDataConflict.uiName) ||
                   isLocked ||
                   !PlayerData.isSaveEnabled)
            {
                // Polls every quarter second of real time, so a zero timeScale does not stall the
                // wait.
                yield return new WaitForSecondsRealtime(0.25f);
            }

            Debug.Log("Incentive acquired");

            // Reward Device for checking in
            ChestTierInfo tier = GlobalConfig.GetInstance().incentiveChest;

            // An unlocked chest of the configured incentive tier, opened at once through the Auth
            // chest flow.
            PlayerChest chest = new PlayerChest()
            {
                lockType = PlayerChest.LockType.Unlocked,
                tierId = tier.id
            };

            EventBus.Instance.StashChestOpen(chest, ChestFlow.Auth);

            // No save is called here, so the flag is stored with the next PlayerData save.
            PlayerData.Instance.currency.hasReceivedLoginGems = true;
        }
        yield return null;
    }
}
