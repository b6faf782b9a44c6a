/*
 * Wraps a potion icon's liquid image: Color reads and sets its tint, and Empty hides the liquid
 * image object, which shows that the potion has been used.
 */
namespace DeadlyRun.UI.Components.Views
{
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class PotionView : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        private Image liquidImage;

        public Color Color
        {
            get
            {
                return liquidImage.color;
            }
            set
            {
                liquidImage.color = value;
            }
        }

        public void Empty()
        {
            liquidImage.gameObject.SetActive(false);
        }
    }
}
