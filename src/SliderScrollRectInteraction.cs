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
        // The slider follows the view's vertical position, 0 at the bottom and 1 at the top.
        slider.normalizedValue = value.y;
    }
}
