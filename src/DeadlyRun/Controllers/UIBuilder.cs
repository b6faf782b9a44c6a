using DeadlyRun.UI;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.Utils;
using UnityEngine;

namespace DeadlyRun.Controllers
{
    /// <summary>
    /// Creates windows from their prefabs under the scene's layer objects ("ModalWindows",
    /// "Navigation", "PopUpWindows"); a layer missing from the scene leaves the window at the root.
    /// </summary>
    public static class UIBuilder
    {
        private const string ModalWindows = "ModalWindows";
        private const string PopUpWindows = "PopUpWindows";

        /// <summary>
        /// A window made first in its layer sits behind the others (the fade); a window that is
        /// not shown here is shown by its caller.
        /// </summary>
        public static T CreateWindow<T>(T prefab, string layer = ModalWindows, bool asFirstSibling = false, bool show = true) where T : Window
        {
            var layerObject = GameObject.Find(layer);
            T window = Object.Instantiate(prefab, layerObject != null ? layerObject.transform : null);

            if (asFirstSibling)
                window.transform.SetAsFirstSibling();
            else
                window.transform.SetAsLastSibling();

            if (show)
                window.Show();

            Debug.Log($"{window.GetType().Name} created in {layer}");
            return window;
        }

        public static T CreateWindowWithBackButton<T>(T prefab) where T : Window
        {
            return WithBackButton(CreateWindow(prefab));
        }

        public static T CreatePopUpWithBackButton<T>(T prefab, bool show, string layer = PopUpWindows) where T : Window
        {
            return WithBackButton(CreateWindow(prefab, layer, false, show));
        }

        /// <summary>
        /// Shows the menu's Back button with the window; a Back button shown for it goes when the
        /// window starts closing.
        /// </summary>
        private static T WithBackButton<T>(T window) where T : Window
        {
            var menu = GameGlobalMonoBehaviour<MenuFlowController>.Instance;
            if (menu != null && !Object.FindObjectOfType<BackButton>())
            {
                menu.ShowBackButton();
                window.Closing += menu.HideBackButton;
            }
            return window;
        }
    }
}
