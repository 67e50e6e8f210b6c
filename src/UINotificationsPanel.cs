/*
 * Polls player state every quarter second of real time and keeps at most one notification display
 * per type under root, each cloned from a hidden template. CheckAuth and CheckLevelups decide what
 * to add, and Add either raises an existing display's Count or creates a new display. Clicking a
 * display runs its action and lowers its Count, and the display is destroyed at zero. A level-up
 * click opens a level-up chest and may queue a skill-unlock screen; an auth click opens the login
 * prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Torrobex.Game;

public class UINotificationsPanel : MonoBehaviour
{
    private const float kRefreshTime = 0.25f;

    [SerializeField]
    private Sprite iconLevelup;
    [SerializeField]
    private Sprite iconAuth;
    [SerializeField]
    private Sprite iconAuthReward;
    [SerializeField]
    private RectTransform root;
    [SerializeField]
    private UINotificationDisplay notificationPrefab;

    /// <summary>
    /// Set once the auth notice has been added, so it is offered at most once in the panel's
    /// lifetime, even after its display is clicked away.
    /// </summary>
    private bool authChecked;

    private readonly List<UINotificationDisplay> activeNotifs = new List<UINotificationDisplay>();
    /// <summary>
    /// Only LevelUp and Auth get entries, and the indexer in AddNew throws for any other type.
    /// </summary>
    private readonly Dictionary<NotificationType, Sprite> icons = new Dictionary<NotificationType, Sprite>();

    void Awake ()
    {
        InitIcons();
    }

    void Start ()
    {
        // The template is hidden so only its clones show; clones copy that inactive state, which
        // is why AddNew activates them.
        if (notificationPrefab != null)
            notificationPrefab.gameObject.SetActive(false);
        StartCoroutine(UpdateCR());
    }

    private void InitIcons()
    {
        icons[NotificationType.LevelUp] = iconLevelup;
        icons[NotificationType.Auth] = iconAuth;
    }

    private IEnumerator UpdateCR()
    {
        while (true)
        {
            CheckAuth();
            CheckLevelups();

            yield return new WaitForSecondsRealtime(kRefreshTime);
        }
    }

    private void CheckLevelups()
    {
        int pendingLevelups = PlayerData.Instance.xp.PendingLevelUpCount;
        if (pendingLevelups == 0)
            return;

        // Adds only the shortfall: with 3 pending and a display already counting 1, Add receives
        // 2.
        int create = pendingLevelups;
        var levelups = GetActive(NotificationType.LevelUp);
        if (levelups != null)
            create = pendingLevelups - levelups.Count;
        Add(NotificationType.LevelUp, create);
    }

    private void CheckAuth()
    {
        // Any of these conditions, or an earlier successful check, skips the auth notice.
        if (PlayerData.Instance.currency.hasReceivedLoginGems ||
            PlayerData.Instance.loginPromptSeen ||
            !PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.AuthPrompt) ||
            bfgRave.isAuthenticated() || authChecked)
            return;

        var authNotif = GetActive(NotificationType.Auth);
        if (authNotif == null)
            Add(NotificationType.Auth, 1);

        authChecked = true;
    }

    private void Add(NotificationType type, int count)
    {
        var notif = GetActive(type);
        if (notif != null)
        {
            notif.Count += count;
        }
        else
        {
            AddNew(type, count);
        }
    }

    private void AddNew(NotificationType type, int count)
    {
        if (notificationPrefab == null)
            return;

        if (root == null)
            return;

        var sprite = icons[type];
        var showCountSet = true;

        // Add for Auth is reached only from CheckAuth after it has confirmed the login gems were
        // not received, and in that case the reward icon is used and the badge is hidden.
        var needLoginGem = !PlayerData.Instance.currency.hasReceivedLoginGems;
        if (type == NotificationType.Auth)
        {
            if (needLoginGem)
            {
                sprite = iconAuthReward;
                showCountSet = false;
            }
        }

        // Create new
        var newNotif = Instantiate(notificationPrefab);
        newNotif.Fill(sprite, OnClick, showCountSet);
        // SetParent keeps the world transform by default, so scale, rotation and depth are reset
        // to local defaults afterwards.
        newNotif.transform.SetParent(root.transform);
        newNotif.gameObject.SetActive(true);
        newNotif.transform.localScale = Vector3.one;
        newNotif.transform.localRotation = Quaternion.identity;
        newNotif.transform.localPosition = new Vector3(newNotif.transform.localPosition.x, newNotif.transform.localPosition.y, 0);
        // Set after Fill and activation; from here on the display's Update shows this Count every
        // frame.
        newNotif.Count = count;
        newNotif.Type = type;
        activeNotifs.Add(newNotif);
    }

    UINotificationDisplay GetActive(NotificationType type)
    {
        return activeNotifs.Find(x => x.Type == type);
    }

    void OnClick(UINotificationDisplay display)
    {
        if (display == null)
            return;

        switch (display.Type)
        {
            case NotificationType.LevelUp:
                ShowLevelup();
                break;

            case NotificationType.Auth:
                ShowAuth();
                break;

            default:
                break;
        }

        // Remove active
        display.Count -= 1;
        // One click handles one item: a count of 2 becomes 1 and the display stays, while a count
        // of 1 removes it.
        if (display.Count <= 0)
        {
            Destroy(display.gameObject);
            // Also removed from activeNotifs, so GetActive stops finding it and a later poll can
            // create a fresh display.
            activeNotifs.Remove(display);
        }
    }

    void ShowLevelup()
    {
        var playerData = PlayerData.Instance;
        if (playerData == null)
            return;

        PlayerXp.PendingLevelUp pendingLevelup = playerData.xp.ConsumeLevelup();
        var levelupChest = GlobalConfig.GetInstance().tempLevelupChest;

        // Show reward
        PlayerChest pc = new PlayerChest();
        // The chest is built unlocked with the configured level-up tier and opened through the
        // EventBus with the Levelup flow, which also locks the notification buttons until the open
        // is done.
        pc.lockType = PlayerChest.LockType.Unlocked;
        pc.tierId = levelupChest.id;

        EventBus.Instance.StashChestOpen(pc, ChestFlow.Levelup);

        // A level-up without a skill line only grants the chest.
        if (string.IsNullOrEmpty(pendingLevelup.skillLineId))
            return;

        // Show feature unlock (if skillLine is successfully retrieved)
        SkillLinesConfig skillLinesConfig = SkillLinesConfig.GetInstance();
        SkillLineInfo skillLine = skillLinesConfig.GetInfo(pendingLevelup.skillLineId);
        if (skillLine == null)
            return;
        SkillConfig skill = skillLine.GetConfig(pendingLevelup.skillNum);
        if (skill == null)
            return;
        // Queue the unlock UI
        Level.current.EnqueueUI(() =>
        {
            // Handed to EnqueueUI as a function rather than opened here, so the level decides when
            // the unlock screen appears.
            return UISkillUnlock.Open(skill);
        });
    }

    void ShowAuth()
    {
        UILoginPrompt.Open();
    }
}
