using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI
{
    /// <summary>
    /// Scrolls its ScrollRect so that an item of the content list is in the middle of the view.
    /// </summary>
    public class ScrollRectEnsureVisible : MonoBehaviour
    {
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RectTransform content;

        /// <summary>
        /// Items are laid out top to bottom in sibling order: the first is at the top (1), the
        /// last at the bottom (0).
        /// </summary>
        public void CenterOnItem(RectTransform item)
        {
            int index = 0, count = 0;
            foreach (Transform child in content)
            {
                if (child == item) index = count;
                count++;
            }
            scrollRect.verticalNormalizedPosition = count > 1 ? 1f - (float) index / (count - 1) : 1f;
        }
    }
}
