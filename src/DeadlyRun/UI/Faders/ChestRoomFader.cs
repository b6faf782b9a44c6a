/*
 * Slides the chest-room panels sideways using the shared GuiFader slide helpers. On show, the
 * chests and keys slide in and the keys are set back to full scale. On hide, the chests, skull and
 * keys all slide out.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadlyRun.UI.Faders
{
    public class ChestRoomFader : GuiFader
    {
        [SerializeField]
        [EditorAssigned]
        private GameObject chests;

        [SerializeField]
        [EditorAssigned]
        private GameObject keys;

        [SerializeField]
        [EditorAssigned]
        private GameObject skull;

        public override void FadeIn()
        {
            SlideFrom(chests.transform);
            SlideFrom(keys.transform);
            // The keys' scale is set back to one on every show.
            keys.transform.localScale = Vector3.one;
        }

        public override void FadeOut(Action onFinished = null)
        {
            SlideTo(chests.transform);
            SlideTo(skull.transform);
            // The caller's callback rides on the keys slide only. All three slides use SlideTo's
            // fixed 0.2 s length, so they end together.
            SlideTo(keys.transform, onFinished: onFinished);
        }
    }
}
