/*
 * A message pop-up tied to a parent FacebookWindow: Init stores the parent and can move the window
 * to the centre, and Ok restores the parent before closing this window.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class FacebookMessageWindow : Window
    {
        private FacebookWindow parentWindow;

        public void Init(FacebookWindow parentWindow, bool toCenter = false)
        {
            if (toCenter)
            {
                ((RectTransform)transform).anchoredPosition = Vector2.zero;
            }

            this.parentWindow = parentWindow;
        }

        [UsedImplicitly]
        public virtual void Ok()
        {
            parentWindow.Restore();
            Close();
        }
    }
}
