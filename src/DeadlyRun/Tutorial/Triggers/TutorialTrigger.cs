/*
 * Base for tutorial trigger zones. When the local player's collider enters, the trigger records
 * where the player was, marks itself Started and calls the subclass's StartTutorial. While it is
 * started, Update slows time the farther the player moves from that point. End eases time back to
 * 1, and Kill disables the trigger for good.
 */
using DeadlyRun.Tutorial.Controllers;
using DeadlyRun.Game.Players;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using Utils;

namespace DeadlyRun.Tutorial.Triggers
{
    [RequireComponent(typeof(BoxCollider2D))]
    public abstract class TutorialTrigger : MonoBehaviour
    {
        private Vector3 startPosition;
        public bool Started;
        protected abstract void StartTutorial();

        /// <summary>
        /// Subclasses return false to leave Time.timeScale alone.
        /// </summary>
        protected virtual bool timeScale => true;
        protected virtual float minTimeScale => 0;

        private PlayerController player;
        private bool killed;

        private float maxDistance = 4;

        public void OnTriggerEnter2D(Collider2D collision)
        {
            if (killed) return;

            var playerController = collision.gameObject.GetComponent<PlayerController>();
            if (playerController != null && playerController.IsControlledByLocalPlayer)
            {
                this.player = playerController;

                startPosition = this.player.transform.position;
                Started = true;

                StartTutorial();
            }
        }

        [UsedImplicitly]
        private void Update()
        {
            if (!Started || !timeScale)
                return;

            try
            {
                if (Time.timeScale <= minTimeScale)
                    Time.timeScale = minTimeScale;
                else
                {
                    // Distance 0 gives lerp 0 and a time scale of 1. Moving 2 units with
                    // maxDistance 4 gives lerp 0.5 and a scale of 0.000001^0.5 = 0.001. At 4 units
                    // or more, lerp is 1 and the scale is 0.000001, so time all but stops.
                    var lerp = Mathf.InverseLerp(0, maxDistance, (startPosition - this.player.transform.position).magnitude);
                    lerp = Mathf.Clamp01(lerp);
                    Time.timeScale = Mathf.Pow(0.000001f, lerp);

                    if (lerp >= maxDistance)
                        Time.timeScale = 0;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void Kill()
        {
            Started = false;
            killed = true;
        }

        public void End()
        {
            // Guard so a second End, or one after Kill, does not start another tween.
            if (!Started) return;

            Started = false;

            // Eases time back to 1 over 0.3 unscaled seconds, since the scale may be near zero.
            if (timeScale)
                DOVirtual.Float(Time.timeScale, 1, 0.3f, value => Time.timeScale = value)
                    .SetUpdate(true).SetEase(Ease.Linear);
        }
    }
}
