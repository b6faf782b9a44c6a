/*
 * Shows the create-zombie screen by sliding its right panel in and popping each icon up from zero
 * scale after a short random delay. Hide reverses both: the panel slides out and the icons shrink
 * away.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DeadlyRun.UI.Faders
{
    public class CreateZombieFader : GuiFader
    {
        [SerializeField]
        [EditorAssigned]
        private GameObject rightPart;

        [SerializeField]
        [EditorAssigned]
        private List<GameObject> icons;

        public override void FadeIn()
        {
            SlideFrom(rightPart.transform);
            foreach (var icon in icons)
            {
                // Scale is set to one first because From() uses the current value as the end
                // point; after a hide has left an icon at zero, it would otherwise tween from zero
                // to zero.
                icon.transform.localScale = Vector3.one;
                // Random.value is in [0, 1], so each delay falls between 0 and about 0.33 s.
                // OutBack overshoots past full size before settling.
                icon.transform.DOScale(Vector3.zero, 0.5f).From().SetDelay(Random.value / 3).SetEase(Ease.OutBack);
            }
        }

        public override void FadeOut(Action onFinished = null)
        {
            // The callback comes from the 0.2 s slide, so it fires while the 0.4 s icon shrink
            // below is still running.
            SlideTo(rightPart.transform, onFinished: onFinished);
            foreach (var icon in icons)
            {
                icon.transform.DOScale(Vector3.zero, 0.4f);
            }
        }
    }
}
