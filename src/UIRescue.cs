/*
 * Rescue screen for a crew member or a passenger. Open keeps the rescue object and its crew info
 * in static fields before it shows the screen. Start shows either the crew section or the
 * passenger section, the latter with its cached reward. Hiring or dismissing marks the encounter
 * as handled and closes the screen. OnUIClosing rejects the crew if neither of those happened
 * first. While the screen is enabled, a crew spawn with the same info id replaces the stored
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRescue : MonoBehaviour
{
    public static string uiName = "UIRescue";

    static CrewRescueObject crewObject;
    /// <summary>
    /// Kept apart from crewObject so the id match in OnCrewSpawned still works after crewObject is
    /// replaced.
    /// </summary>
    static CrewInfo crewInfo;

    [SerializeField] private UICrewDisplay crewDisplay;
    [SerializeField] private GameObject crewRoot;
    [SerializeField] private GameObject passengerRoot;
    [SerializeField] private UIRewardDisplay passengerReward;

    /// <summary>
    /// Per instance; it stops OnUIClosing from rejecting a crew that was already hired or
    /// dismissed.
    /// </summary>
    bool crewHandled = false;

    public static string Open(CrewRescueObject crewObj)
    {
        crewObject = crewObj;
        crewInfo = crewObj != null ? crewObj.info : null;

        Torrobex.Game.UIMgr.Open(uiName);

        return uiName;
    }

    private void Start()
    {
        if (crewObject == null) return;

        if (crewDisplay != null)
        {
            crewDisplay.Fill(crewObject.info);
        }

        if(passengerRoot != null)
        {
            passengerRoot.SetActive(crewObject.type == CrewRescueObject.Type.Passenger);
        }

        if (crewRoot != null)
        {
            crewRoot.SetActive(crewObject.type == CrewRescueObject.Type.Crew);
        }

        if (passengerReward != null && crewObject.CachedReward != null)
        {
            passengerReward.Fill(crewObject.CachedReward);
        }
    }

    private void OnEnable()
    {
        var eBus = EventBus.Instance;

        if (eBus == null) return;

        eBus.OnCrewSpawned += OnCrewSpawned;
    }

    private void OnDisable()
    {
        var eBus = EventBus.Instance;

        if (eBus == null) return;

        eBus.OnCrewSpawned -= OnCrewSpawned;
    }

    void OnCrewSpawned(CrewRescueObject crewRescueObject)
    {
        if (crewRescueObject == null) return;
        if (crewRescueObject.info == null) return;
        if (crewInfo == null) return;

        // The match is by info id, so hiring or rejecting acts on the most recently spawned object
        // for this crew.
        if(crewRescueObject.info.id == crewInfo.id)
        {
            crewObject = crewRescueObject;
        }
    }

    public void OnHire()
    {
        DoHire();
    }

    public void DoHire()
    {
        if (crewObject != null)
        {
            crewObject.Hired();
            
            // A passenger also pays out the cached reward that Start showed; a crew member is only
            // marked as hired.
            if(crewObject.type == CrewRescueObject.Type.Passenger)
            {
                PlayerData.Instance.GiveReward(crewObject.CachedReward);
            }
                
        }

        crewHandled = true;

        Torrobex.Game.UIMgr.Close(uiName);
    }

    public void OnDismiss()
    {
        RejectCrew();

        crewHandled = true;

        Torrobex.Game.UIMgr.Close(uiName);
    }

    void RejectCrew()
    {
        if (crewObject != null)
        {
            crewObject.Rejected();
        }
    }

    /// <summary>
    /// When called, this rejects the crew only if neither hire nor dismiss has set crewHandled.
    /// </summary>
    void OnUIClosing()
    {
        if (!crewHandled)
        {
            RejectCrew();
        }
    }
}
