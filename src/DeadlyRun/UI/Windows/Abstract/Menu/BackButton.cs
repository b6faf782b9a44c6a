/*
 * Makes a Window-derived button that forwards clicks to MenuFlowController's back handling, except
 * while the window is closing.
 */
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract.Menu
{
    [RequireComponent(typeof(Button))]
    public class BackButton : Window
    {
        private Button button;

        public override void Awake()
        {
            base.Awake();

            button = GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                // isClosing comes from the Window base; clicks during the close are dropped so a
                // second back isn't sent for a window already leaving.
                if (!isClosing)
                {
                    GameGlobalMonoBehaviour<MenuFlowController>.Instance.OnBackClicked();
                }
            });
        }
    }
}
