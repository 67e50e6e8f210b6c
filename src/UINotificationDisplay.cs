/*
 * A clickable notification icon with a count badge. Fill sets the icon, the click callback and
 * badge visibility, while the owner sets Type and Count directly; Update copies Count into the
 * badge text every frame. Its button is disabled between the EventBus stash-chest open and
 * open-done events.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINotificationDisplay : MonoBehaviour
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text countTxt;
    [SerializeField]
    private GameObject notifSet;

    private Button button;

    /// <summary>
    /// Receives this display on click, so one handler can serve several displays and read each
    /// one's Type and Count.
    /// </summary>
    private System.Action<UINotificationDisplay> onClickAction;

#region Properties
    public NotificationType Type { get; set; }
    public int Count { get; set; }
#endregion

#region MonoBehaviour
    void OnEnable ()
    {
        var bus = EventBus.Instance;
        if (bus == null)
            return;
        bus.OnStashChestOpen += OnStashChestOpen;
        bus.OnStashChestOpenDone += OnStashChestOpenDone;
    }

    void OnDisable()
    {
        var bus = EventBus.Instance;
        if (bus == null)
            return;
        bus.OnStashChestOpen -= OnStashChestOpen;
        bus.OnStashChestOpenDone -= OnStashChestOpenDone;
    }

    void Awake()
    {
        // Null if the object has no Button, in which case the stash-chest handlers have nothing to
        // toggle.
        button = GetComponent<Button>();
    }
	
	void Update ()
    {
        // Refreshed every frame, so changes to Count appear without a separate refresh call.
        if (countTxt != null)
            countTxt.text = Count.ToString();
    }
#endregion

    /// <summary>
    /// showNotifSet false hides the count badge, used for notices that carry no count.
    /// </summary>
    public void Fill(Sprite iconSprite, System.Action<UINotificationDisplay> onClick, bool showNotifSet = true)
    {
        onClickAction = onClick;
        if (icon != null)
            icon.sprite = iconSprite;
        if (notifSet != null)
            notifSet.SetActive(showNotifSet);
    }

   public void OnClick()
    {
        if (onClickAction != null)
        {
            onClickAction(this);
        }
    }

    public void OnStashChestOpen(PlayerChest playerChest, ChestFlow chestFlow)
    {
        if (button != null)
        {
            // Stays locked until OnStashChestOpenDone; the chest and flow arguments are not used.
            button.interactable = false;
        }
    }

    public void OnStashChestOpenDone(PlayerChest playerChest, ChestFlow chestFlow)
    {
        if (button != null)
        {
            button.interactable = true;
        }
    }
}
