/*
 * Fetches remote settings after player data loads and applies them as a mods profile on the player
 * data. A coroutine requests the settings once per load, unless mods are already applied. It
 * copies each recognised section into a profile as a JSON string, then waits on a flag. The
 * response callback or a progression change sets that flag. A failed request re-applies the stored
 * modified profile, if one exists. Disabling the component removes the mods, and it subscribes to
 * the event bus in Start and unsubscribes in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Torrobex.API;
using Torrobex.Game;
using Flight.Utils;
using Json = Flight.Utils.Json;
using UnityEngine;
using UnityEngine.UI;

public class LiveSystem : MonoBehaviour
{
  public Text liveOpsText;

  /// <summary>
  /// Returns null until an Awake has run, and again after the registered instance is destroyed.
  /// </summary>
  public static LiveSystem Instance
  {
    get { return instance; }
  }
  /// <summary>
  /// The first instance wins, and a later copy leaves Instance unchanged. Start still subscribes
  /// every copy, but only the registered one persists across scenes; each unsubscribes when
  /// destroyed.
  /// </summary>
  public void Awake()
  {
    if( instance == null )
    {
      instance = this;
    }
  }

  /// <summary>
  /// Instance is cleared only when the registered object is the one going away, so destroying a
  /// duplicate leaves it in place.
  /// </summary>
  public void OnDestroy()
  {
    if( instance == this )
    {
      instance = null;
    }

    EventBus bus = EventBus.Instance;
    if (bus != null)
    {
      bus.OnPlayerDataLoaded -= OnPlayerDataLoaded;
      bus.OnProgressionChanged -= OnProgressionChanged;
    }
  }

  /// <summary>
  /// The registered copy is kept alive across scene loads. With no event bus the component
  /// subscribes to nothing and never fetches settings.
  /// </summary>
  private void Start()
  {
		if( instance == this )
    {
			DontDestroyOnLoad( gameObject );
    }

    EventBus bus = EventBus.Instance;
    if (bus == null)
    {
      return;
    }
    bus.OnPlayerDataLoaded += OnPlayerDataLoaded;
    bus.OnProgressionChanged += OnProgressionChanged;
  }

  /// <summary>
  /// Setting requestFlag here also ends any wait in TryLiveopsCR, so a progression change releases
  /// a pending request.
  /// </summary>
  private void OnProgressionChanged()
  {
    // reset liveops
    PlayerData playerData = PlayerData.Instance;
    if (playerData == null)
    {
      return;
    }

    playerData.mods.ResetProgression();

    requestFlag = true;
  }

	private void OnPlayerDataLoaded()
	{
		StartCoroutine( TryLiveopsCR() );
	}

  /// <summary>
  /// An existing modification (IsModified) stops a new request, so settings are fetched at most
  /// once until the mods are reset.
  /// </summary>
  private IEnumerator TryLiveopsCR()
	{
    PlayerData playerData = PlayerData.Instance;
    if (playerData == null)
    {
      yield break;
    }

    if (playerData.mods.IsModified())
    {
      yield break;
    }

    // The flag is cleared before sending, so the wait below holds until the callback or
    // OnProgressionChanged sets it again.
    requestFlag = false;

    RequestSettings((Dictionary<string, object> result) =>
    {
      // A null result covers no response, a non-200 status and a body without a settings object.
      // In each case the last stored profile, if any, is applied again.
      if (result == null)
      {
        if (playerData.mods.modified != null)
        {
          playerData.mods.Modify(playerData.mods.modified);
          requestFlag = true;
        }
        return;
      }

      // Each section found is re-serialized to a JSON string. Sections missing from the result
      // leave the matching profile field as the new Profile holds it.
      PlayerMods.Profile profile = new PlayerMods.Profile();

      if (result.ContainsKey("ProgressionConfig"))
      {
        profile.progressionConfigStr = Json.Serialize(result["ProgressionConfig"]);
      }
      if (result.ContainsKey("GlobalConfig"))
      {
        profile.globalConfigStr = Json.Serialize(result["GlobalConfig"]);
      }
      if (result.ContainsKey("PrestigeConfig"))
      {
        profile.prestigeConfigStr = Json.Serialize(result["PrestigeConfig"]);
      }
      if (result.ContainsKey("PrestigeItemInfos"))
      {
        // Keyed sections are split per entry, so each key maps to its own JSON string in the
        // profile's dictionary.
        Dictionary<string, object> prestigeItemInfos = (result["PrestigeItemInfos"] as Dictionary<string, object>);
        foreach (string k in prestigeItemInfos.Keys)
        {
          profile.prestigeItemInfos[k] = Json.Serialize(prestigeItemInfos[k]);
        }
      }
      if (result.ContainsKey("ChestTierInfos"))
      {
        Dictionary<string, object> chestTierInfos = (result["ChestTierInfos"] as Dictionary<string, object>);
        foreach (string k in chestTierInfos.Keys)
        {
          profile.chestTierInfos[k] = Json.Serialize(chestTierInfos[k]);
        }
      }
      if (result.ContainsKey("LevelConfigs"))
      {
        Dictionary<string, object> levelConfigs = (result["LevelConfigs"] as Dictionary<string, object>);
        foreach (string k in levelConfigs.Keys)
        {
          profile.levelConfigs[k] = Json.Serialize(levelConfigs[k]);
        }
      }
      if (result.ContainsKey("CaptainsLogConfig"))
      {
        profile.captainsLogConfigStr = Json.Serialize(result["CaptainsLogConfig"]);
      }
      if (result.ContainsKey("StoreConfig"))
      {
        profile.storeConfigStr = Json.Serialize(result["StoreConfig"]);
      }
      if (result.ContainsKey("StoreItemInfos"))
      {
        Dictionary<string, object> storeItemInfos = (result["StoreItemInfos"] as Dictionary<string, object>);
        foreach (string k in storeItemInfos.Keys)
        {
          profile.storeItemInfos[k] = Json.Serialize(storeItemInfos[k]);
        }
      }
      if ( result.ContainsKey("QuestsConfig") )
      {
        profile.questsConfigStr = Json.Serialize(result["QuestsConfig"]);
      }
      if ( result.ContainsKey("QuestInfos") )
      {
        Dictionary<string, object> questInfos = (result["QuestInfos"] as Dictionary<string, object>);
        foreach( string k in questInfos.Keys )
        {
          profile.questInfos[k] = Json.Serialize(questInfos[k]);
        }
      }
      if ( result.ContainsKey("CrewConfig") )
      {
        profile.crewConfigStr = Json.Serialize(result["CrewConfig"]);
      }

      // The profile is applied before the flag is set, so the waiting coroutine resumes only once
      // the mods are in place.
      playerData.mods.Modify(profile);
      requestFlag = true;

    });

    // The condition is checked each frame until requestFlag is true; nothing else limits the wait.
    yield return new WaitUntil(() =>
    {
      return requestFlag;
    });
	}

  /// <summary>
  /// Runs on every disable, not only on shutdown, so turning the component off removes any applied
  /// remote mods.
  /// </summary>
  void OnDisable()
  {
    PlayerData playerData = PlayerData.Instance;
    if (playerData == null)
    {
      return;
    }
    playerData.mods.Unmodify();
    Debug.Log("Unmodifying.");
  }

  /// <summary>
  /// Sends a GET for the default settings with HTTP Basic credentials, then always reports back
  /// through the callback. The callback gets the "settings" object on success and null on any
  /// failure.
  /// </summary>
  public void RequestSettings(System.Action<Dictionary<string, object>> callback)
	{
    PlatformConfig cfg = PlatformConfig.Instance;

    string fmtUserPass = "{0}:{1}";
    string query       = "settings/default/";
    string url         = cfg.TorrobexURL;
    // Basic auth per the HTTP standard: "user:pass" is ASCII-encoded, Base64-encoded and prefixed
    // with "Basic ".
    string basic       = string.Format( "Basic {0}", Convert.ToBase64String( Encoding.ASCII.GetBytes( string.Format( fmtUserPass, cfg.Username, cfg.Password ) ) ) );
    byte[] payload     = Encoding.UTF8.GetBytes( string.Empty );

    // The path is appended with no separator, so the configured base URL must end with a slash.
    Request request = new Request( "GET", url + query, payload );
    request.AddHeader("Content-Type", "application/json");
    request.AddHeader("Authorization", basic );

    request.Send( (sentRequest) => 
    {
      Response response = sentRequest.response;
      if ( response == null )
      {
        Debug.LogWarning( "Receive Liveops failed: Server didn't respond." );
        if (callback != null)
        {
          callback.Invoke(null);
        }
      }
      else if ( response.status != 200 )
      {
        // The status goes into the first warning and the server's message into a second one.
        Debug.LogWarning( $"Receive Liveops failed: Server returned {response.status}\nIt says: " );
        Debug.LogWarning( response.message );
        if (callback != null)
        {
          callback.Invoke(null);
        }
      }
      else
      {
        // Only a "settings" object is passed on. A body that is not an object, a missing key or a
        // non-object value reaches the callback as null, the same as a failed request.
        var result = Json.Deserialize(response.Text) as Dictionary<string, object>;

        string settingsKey = "settings";
        Dictionary<string, object> settings = null;
        if (result != null && result.ContainsKey(settingsKey) == true)
        {
          Debug.Log("Liveops Success!");
          if (result[settingsKey] is Dictionary<string, object>)
          {
            settings = result[settingsKey] as Dictionary<string, object>;
          }
        }

        if (callback != null)
        {
          callback.Invoke(settings);
        }
      }
      
    });
	}

  /// <summary>
  /// Set by the first Awake and cleared only when that same object is destroyed.
  /// </summary>
  private static LiveSystem instance;
  /// <summary>
  /// Set to true when a request ends, whether it succeeded or failed, and by OnProgressionChanged;
  /// cleared just before each request.
  /// </summary>
  private bool requestFlag;
}
