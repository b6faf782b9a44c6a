/*
 * Replaces a UI Text's design-time text with its translation once, in Awake, treating the original
 * text as the lookup key and optionally upper-casing the result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.Assets.Source.Localization
{
    [RequireComponent(typeof(Text))]
    public class LocalizedLabel : MonoBehaviour
    {
        [UnityEngine.SerializeField, JetBrains.Annotations.EditorAssigned]
        private bool capitalized;
        private Text label;

        [JetBrains.Annotations.UsedImplicitly]
        public void Awake()
        {
            label = GetComponent<Text>();
            // A null result means the key has no translation; the key is then wrapped in brackets,
            // so an untranslated "Play" shows as "[Play]".
            string localization = L10n.Localize(label.text);
            if (localization == null)
            {
                label.text = string.Format("[{0}]", label.text);
            }
            else
            {
                // ToUpper uses the current culture's casing rules.
                label.text = capitalized ? localization.ToUpper() : localization;
            }
        }
    }
}
