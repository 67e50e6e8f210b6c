/*
 * Adds eased, code-driven scrolling to a ScrollRect. ScrollToRect sets a target content position,
 * and Update moves the content a fraction of the way there each frame until it arrives. While
 * idle, the target follows the content. A drag, when drags are enabled, cancels the easing so the
 * user takes over, and the start of a drag also raises onBeginDrag. IsRectVisible tests a child
 * rect's vertical position against the current scroll.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(ScrollRect))]
public class UILinkableScroll : MonoBehaviour,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler
{
    [SerializeField]
    ScrollRect scrollRect;

    [SerializeField]
    float visibilityMargin;

    [SerializeField]
    UnityEvent onBeginDrag;

    bool isTargeting = false;
    Vector2 targetPosition;
    bool isDragEnabled = true;

    public bool IsTargeting
    {
        get { return isTargeting; }
    }

    public bool IsDragEnabled
    {
        get { return isDragEnabled; }
        set { isDragEnabled = value; }
    }

	/// <summary>
	/// Runs when the component is added or reset in the editor, filling scrollRect from the
	/// ScrollRect that RequireComponent guarantees.
	/// </summary>
	void Reset()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void Awake()
    {
        // Disabling the component stops Update, so the code that assumes a ScrollRect never runs
        // without one.
        if (scrollRect == null)
        {
            Debug.LogError("UILinkableScroll requires a ScrollRect");
            this.enabled = false;
            return;
        }
        targetPosition = scrollRect.content.anchoredPosition;
    }

	// Update is called once per frame
    void Update()
    {
        if (isTargeting)
        {
            // Moves 10% of the remaining distance each frame, so speed depends on frame rate.
            // Example: 100 units away leaves 90 after one frame and about 35 after ten. Each axis is
            // compared against the target's size, as the step stops a few float steps short of it.
            var position = scrollRect.content.anchoredPosition;
            if (!Mathf.Approximately(position.x, targetPosition.x) || !Mathf.Approximately(position.y, targetPosition.y))
            {
                scrollRect.content.anchoredPosition = Vector2.Lerp(scrollRect.content.anchoredPosition, targetPosition, 0.1f);
            } else {
                isTargeting = false;
            }
        } else {
            // While idle, the target tracks the content, so it always holds a current position.
            targetPosition = scrollRect.content.anchoredPosition;
        }
    }

    /// <summary>
    /// positionDiff is the distance from the content's top to the rect's top, in the scroll rect's
    /// local space. It is used as the anchored y, and only its upper end is clamped, to the maximum
    /// scroll. For example, content height 1000, viewport 400 and a rect 900 below the top clamp to
    /// 600. The x position is kept as it is.
    /// </summary>
    public void ScrollToRect(RectTransform rectArea)
    {
        var topContent = scrollRect.transform.InverseTransformPoint(scrollRect.content.position).y;
        var contentHeight = scrollRect.content.rect.height;
        var viewportHeight = scrollRect.viewport.rect.height;
        var topArea = scrollRect.transform.InverseTransformPoint(rectArea.position).y;
        var positionDiff = topContent - topArea;
        if(positionDiff > (contentHeight - viewportHeight)) {
            positionDiff = contentHeight - viewportHeight;
        }
        targetPosition = new Vector2(scrollRect.content.anchoredPosition.x, positionDiff);
        
        isTargeting = true;
    }

    public bool IsRectVisible(RectTransform rectArea)
    {
        var topContent = scrollRect.transform.InverseTransformPoint(scrollRect.content.position).y;
        var currentScrollPos = scrollRect.content.anchoredPosition.y;
        var topArea = scrollRect.transform.InverseTransformPoint(rectArea.position).y;
        var areaHeight = rectArea.rect.height;
        // Example: scroll 200 with the rect 150 below the content top and a margin of 0 gives 50.
        // That counts as visible only if the rect is at least 50 tall.
        var areaTopDistance = (currentScrollPos - (topContent - topArea)) + visibilityMargin;
        return areaTopDistance >= 0 && areaTopDistance <= areaHeight;
    }

    public void OnBeginDrag(PointerEventData evt)
    {
        if (!isDragEnabled)
        {
            return;
        }

        // A user drag takes over from any eased scroll in progress.
        isTargeting = false;
        onBeginDrag.Invoke();
    }

    public void OnDrag(PointerEventData evt)
    {
        if (!isDragEnabled)
        {
            return;
        }
        
        isTargeting = false;
    }
    
    public void OnEndDrag(PointerEventData evt)
    {
        if (!isDragEnabled)
        {
            return;
        }
    }
}
