using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a slider and a vertical scroll view in sync; listeners are hooked only when both are
/// assigned.
/// </summary>
public class SliderScrollRectInteraction : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private ScrollRect scrollRect;
    
    void Awake()
    {
        if (slider != null && scrollRect != null)
        {
            slider.onValueChanged.AddListener(OnSliderValueChanged);
            scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
        }
    }

    void OnSliderValueChanged(float value)
    {
        scrollRect.verticalNormalizedPosition = value;
    }

    void OnScrollRectValueChanged(Vector2 value)
    {
        // Ceil forces the slider to 0 or 1, so any scroll above the very bottom shows it full.
        slider.normalizedValue = Mathf.Ceil(value.y);
    }
}
