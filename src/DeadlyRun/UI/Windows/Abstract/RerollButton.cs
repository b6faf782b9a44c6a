/*
 * Reroll button label that shows either a free reroll or a priced one and shakes its dice icons
 * each time it is set; HideText hides the whole button.
 */
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class RerollButton : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        private GameObject allParent;

        [SerializeField, EditorAssigned]
        private GameObject priceParent;

        [SerializeField, EditorAssigned]
        private Text rerollText;

        [SerializeField, EditorAssigned]
        private List<Transform> dices ;

        public void SetText(bool isRerollFree)
        {
            // The root is re-shown because HideText may have hidden it.
            allParent.SetActive(true);
            
            foreach(Transform dice in dices)
            {
                // Killing the tween and resetting the rotation stops repeated calls from stacking
                // shakes or starting from a tilted angle.
                dice.DOKill();
                dice.rotation = Quaternion.identity;
                dice.DOShakeRotation(1, 140, 5, 30);
            }

            // A free reroll hides the price group; a paid one shows it with the plain label.
            if(isRerollFree)
            {
                rerollText.text = L10n.Localize("FREE REROLL");
                priceParent.SetActive(false);
            }
            else
            {
                rerollText.text = L10n.Localize("REROLL");
                priceParent.SetActive(true);
            }
        }

        public void HideText()
        {
            allParent.SetActive(false);
        }
    }
}
