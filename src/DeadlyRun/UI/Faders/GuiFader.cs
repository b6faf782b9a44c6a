/*
 * Base class for screen faders, defining the show/hide pair that the concrete faders implement. It
 * also provides two horizontal slide helpers, SlideFrom and SlideTo. SlideTo moves a transform off
 * by delta, then restores its x and deactivates it. SlideFrom reactivates it and slides it back in
 * from the same offset. Both act on the transform passed in, not necessarily the fader's own.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.UI.Faders
{
    public abstract class GuiFader : MonoBehaviour
    {
        public abstract void FadeIn();

        /// <summary>
        /// onFinished is optional; implementations invoke it with ?. so null is accepted.
        /// </summary>
        public abstract void FadeOut(Action onFinished = null);

        protected void SlideFrom(Transform transform, float delta = 1000)
        {
            // Running tweens are completed first, so a quick show after a hide starts from the
            // resting x that the hide puts back.
            transform.DOKill(true);
            // Reactivation is needed because SlideTo leaves the object inactive.
            transform.gameObject.SetActive(true);
            // Example: a panel at local x 0 with delta 1000 starts at 1000 and eases back to 0
            // over 0.4 s.
            transform.DOLocalMoveX(transform.localPosition.x + delta, 0.4f).SetEase(Ease.OutQuart).From();
        }

        protected void SlideTo(Transform transform, float delta = 1000, Action onFinished = null)
        {
            transform.DOKill(true);

            var position = transform.localPosition.x;
            // Example: a panel at x 0 moves to x 1000 over 0.2 s; on completion it goes back to x
            // 0, still hidden.
            transform.DOLocalMoveX(position + delta, 0.2f).SetEase(Ease.InQuart).OnComplete(() =>
            {
                transform.localPosition = new Vector3(position, transform.localPosition.y, transform.localPosition.z);
                transform.gameObject.SetActive(false);
                onFinished?.Invoke();
            });
        }
    }
}
