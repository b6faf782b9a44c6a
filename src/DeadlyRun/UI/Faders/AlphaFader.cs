/*
 * Fades a CanvasGroup's alpha with DOTween: up from fully transparent to opaque on show, and down
 * from whatever alpha it has now to zero on hide. Both directions take the editor-set Duration.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Faders
{
    /// <summary>
    /// RequireComponent makes Unity add a CanvasGroup when this component is added, so the
    /// GetComponent call in Start finds one.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class AlphaFader : GuiFader
    {
        /// <summary>
        /// Assigned only in Start, so FadeIn and FadeOut depend on Start having run first.
        /// </summary>
        private CanvasGroup cg;

        [SerializeField]
        [EditorAssigned]
        private float Duration;

        [UsedImplicitly]
        public void Start()
        {
            cg = GetComponent<CanvasGroup>();
        }
        
        public override void FadeIn()
        {
            // The getter always returns 0, so the fade starts from transparent even if the group
            // is partly visible.
            DOTween.To(() => 0f, value => { cg.alpha = value; }, 1f, Duration);
        }

        public override void FadeOut(Action onFinished = null)
        {
            // Starts from the current alpha, so a hide that begins halfway through a show carries
            // on from that point.
            DOTween.To(() => cg.alpha, value => { cg.alpha = value; }, 0f, Duration)
                   .OnComplete(() =>
                    {
                        onFinished?.Invoke();
                    });
        }
    }
}
