// Stand-in for the GartaVel carousel: a carousel over the active Toggles among its children (in hierarchy order);
// the selected item is the first one that is on, and a change of it raises LevelSelectionChanged with its MetaData.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GartaVel
{
    public class MetaData : MonoBehaviour { }

    public class CarouselToggler : MonoBehaviour
    {
        public event Action<MetaData> LevelSelectionChanged;
        private Toggle selected;

        private Toggle[] Toggles => GetComponentsInChildren<Toggle>();
        private int SelectedIndex => Array.IndexOf(Toggles, Toggles.FirstOrDefault(t => t.isOn));

        public bool IsLeftmostSelected => SelectedIndex <= 0;
        public bool IsRightmostSelected { get { int i = SelectedIndex; return i < 0 || i == Toggles.Length - 1; } }

        public void SwitchToFirst(Func<Toggle, bool> predicate)
        {
            var toggles = Toggles;
            var target = toggles.FirstOrDefault(predicate);
            if (target == null) return;
            target.isOn = true;
            foreach (var t in toggles)
                if (t != target) t.isOn = false;
            Refresh(true);
        }

        private void Start() => Refresh(false);
        private void Update() => Refresh(false);

        // A selection made by the player (a toggle switched on) is reported on the next frame; the first selection seen is not.
        private void Refresh(bool fromSwitch)
        {
            var current = Toggles.FirstOrDefault(t => t.isOn);
            if (current == selected) return;
            bool report = current != null && (selected != null || fromSwitch);
            selected = current;
            if (report) LevelSelectionChanged?.Invoke(current.GetComponent<MetaData>());
        }
    }
}
