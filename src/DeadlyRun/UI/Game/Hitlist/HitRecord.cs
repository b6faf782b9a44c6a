/*
 * Displays one hit event as a row with left text, an icon and right text. It fades in and out by
 * tweening the alpha of a CanvasGroup. HitList creates each record, calls Init and then FadeIn.
 * Later it calls FadeOut while moving the record away.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using DeadlyRun.UI.Game.Hitlist.HitEvents;

namespace DeadlyRun.UI.Game.Hitlist
{
    [RequireComponent(typeof(CanvasGroup))]
    public class HitRecord : Photon.MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        private Text leftText;

        [SerializeField, EditorAssigned]
        private Image icon;

        [SerializeField, EditorAssigned]
        private Text rightText;

        [SerializeField, EditorAssigned]
        private CanvasGroup cg;

        /// <summary>
        /// Snaps alpha to 0 first, so the fade always starts fully transparent, even if an earlier
        /// fade was left part-way.
        /// </summary>
        public void FadeIn(float duration)
        {
            this.cg.alpha = 0;
            DOTween.To(() => this.cg.alpha, value => this.cg.alpha = value, 1, duration);
        }

        /// <summary>
        /// Snaps alpha to 1 first, then tweens it to 0 over the given duration.
        /// </summary>
        public void FadeOut(float duration)
        {
            this.cg.alpha = 1;
            DOTween.To(() => this.cg.alpha, value => this.cg.alpha = value, 0, duration);
        }

        [UsedImplicitly]
        public void Start()
        {
        }

        /// <summary>
        /// Copies the event's two texts and its icon into the assigned UI elements. The event must
        /// not be null.
        /// </summary>
        public void Init(HitEvent hit)
        {
            this.leftText.text = hit.LeftText;
            this.rightText.text = hit.RightText;
            this.icon.sprite = hit.Icon;
        }
    }
}
