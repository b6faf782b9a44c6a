/*
 * Animates an exit window so it grows out of, and shrinks back into, the object named
 * "PauseButton". Every tween uses SetUpdate(true), so it runs on unscaled time and still plays
 * while Time.timeScale is zero, as in a pause.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.UI.Faders
{
    public class ExitWindowFader : GuiFader
    {
        private const float FadeInDuration = 0.1f;
        private const float FadeOutDuration = 0.1f;

        /// <summary>
        /// Holds the pause button's transform from the latest FadeIn or FadeOut lookup.
        /// </summary>
        private Transform source;

        public override void FadeIn()
        {
            var pauseButton = GameObject.Find("PauseButton");
            // With no pause button in the scene, FadeIn does nothing, and the window keeps its
            // current scale and position.
            if (!pauseButton) { return; }

            source = pauseButton.transform;

            // Kills any running tweens without completing them, so a half-finished hide cannot
            // fight the new show.
            transform.DOKill();
            transform.localScale = Vector3.one;
            // With From(), the window scales from zero up to one and moves from the button to its
            // own position.
            transform.DOScale(Vector3.zero, FadeInDuration).From().SetUpdate(true);
            transform.DOMove(source.position, FadeInDuration).From().SetUpdate(true);
        }
        
        public override void FadeOut(Action onFinished = null)
        {
            transform.DOKill();
            // The shrink and the callback run even when no pause button is found below. Only the
            // move toward the button depends on it.
            transform.DOScale(Vector3.zero, FadeOutDuration).OnComplete(() => { onFinished?.Invoke(); }).SetUpdate(true);

            var pauseButton = GameObject.Find("PauseButton");
            if (!pauseButton) { return; }

            source = pauseButton.transform;

            // The window is put back where it was once it has shrunk, so the next FadeIn ends there.
            var position = transform.position;
            transform.DOMove(source.position, FadeOutDuration).SetUpdate(true).OnComplete(() => transform.position = position);
        }
    }
}
