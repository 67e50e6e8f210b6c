using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar showing a progress from 0 to 1 on a slider; a tweened change eases the bar toward the new
/// value over the next frames instead of jumping.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    [SerializeField]
    Slider slider = null;

    /// <summary>
    /// Share of the remaining distance a tweened bar covers each frame.
    /// </summary>
    [SerializeField]
    float tweenFactor = 0.2f;

    private float target = 0f;

    //_____________________________________________________________________________________________
    public void SetProgress(float progress, bool tween = false)
    {
        target = Mathf.Clamp(progress, 0f, 1f);

        if (!tween && slider != null)
        {
            slider.value = target;
        }
    }

    //_____________________________________________________________________________________________
    void Update()
    {
        if (slider == null)
        {
            return;
        }

        slider.value = Mathf.Lerp(slider.value, target, tweenFactor);
    }
}
