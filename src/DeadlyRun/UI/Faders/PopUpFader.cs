/*
 * Pops a window up from 300 units below while fading its CanvasGroup in, and on hide slides it
 * back down while fading out. On hide it also deactivates the object and puts it back at its
 * resting height.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.UI.Faders
{
    internal class PopUpFader : GuiFader
    {
        /// <summary>
        /// Fetched in FadeIn, so FadeOut depends on FadeIn having run at least once.
        /// </summary>
        private CanvasGroup canvasGroup;

        public override void FadeIn()
        {
            gameObject.SetActive(true);
            // Activation comes first so the tween runs on a visible object; From() moves it from y
            // - 300 up to its current y over 0.4 s.
            transform.DOLocalMoveY(transform.localPosition.y - 300f, 0.4f).SetEase(Ease.OutQuart).From();

            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
            canvasGroup.DOFade(1f, 0.4f);
        }

        public override void FadeOut(Action onFinished = null)
        {
            // Records the resting y so it can be restored after the slide; for example, 50 goes
            // down to -250, then back to 50 while inactive.
            var position = transform.localPosition.y;

            transform.DOLocalMoveY(transform.localPosition.y - 300f, 0.4f)
                     .SetEase(Ease.InQuart)
                     .OnComplete(() =>
                      {
                          transform.gameObject.SetActive(false);
                          // A zero-length tween snaps y back while the object is hidden.
                          transform.DOLocalMoveY(position, 0f);
                          onFinished?.Invoke();
                      });

            canvasGroup.alpha = 1f;
            canvasGroup.DOFade(0f, 0.4f);
        }
    }
}
