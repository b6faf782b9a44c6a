using DeadlyRun.UI;
using UnityEngine;
using UnityEngine.UI;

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

            return window;
        }

        public static T CreateWindowWithBackButton<T>(T prefab) where T : Window
        {
            return WithBackgroundButton(CreateWindow(prefab), true);
        }

        public static T CreatePopUpWithBackButton<T>(T prefab, bool closeOnOutsideClick, string layer = PopUpWindows) where T : Window
        {
            return WithBackgroundButton(CreateWindow(prefab, layer), closeOnOutsideClick);
        }

        /// <summary>
        /// A full-screen "BackgroundButton" right behind the window takes the clicks outside it and
        /// hands them to the window's OnOutsideClick; it goes when the window starts closing.
        /// </summary>
        private static T WithBackgroundButton<T>(T window, bool closeOnOutsideClick) where T : Window
        {
            var background = new GameObject("BackgroundButton");
            background.transform.SetParent(window.transform.parent, false);
            window.transform.SetAsLastSibling();

            var button = background.AddComponent<Button>();
            if (closeOnOutsideClick)
                button.onClick.AddListener(window.OnOutsideClick);

            window.Closing += () => Object.Destroy(background);
            return window;
        }
    }
}
