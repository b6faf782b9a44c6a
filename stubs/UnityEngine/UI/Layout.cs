// Stand-in for Unity's UI layout and scrolling (UnityEngine.UI): LayoutElement, LayoutGroup, GridLayoutGroup, ScrollRect and
// GraphicRaycaster keep their settings; no layout is computed and no rays are cast.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1f, minHeight = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup { }

    public class GraphicRaycaster : BaseRaycaster { }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 normalizedPosition = new Vector2(0f, 1f);

        public float verticalNormalizedPosition
        {
            get => normalizedPosition.y;
            set
            {
                value = Mathf.Clamp01(value);
                if (normalizedPosition.y == value) return;
                normalizedPosition = new Vector2(normalizedPosition.x, value);
                onValueChanged?.Invoke(normalizedPosition);
            }
        }
    }
}
