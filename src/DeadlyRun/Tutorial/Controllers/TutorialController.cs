/*
 * Base for the tutorial scene controllers. It keeps the last awakened controller as a static
 * instance, which subclasses expose under their own type. It also holds helpers for reparenting UI
 * objects by name, dimming the screen and killing triggers. RaceStart waits for the race and the
 * local player to exist, hooks the race events and then calls Subscribe, so subclass code that
 * uses playerController runs only after it is set.
 */
using System.Collections;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Game;
using DG.Tweening;
using Gameplay.Appear;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace DeadlyRun.Tutorial.Controllers
{
    public class TutorialController : MonoBehaviour
    {
        /// <summary>
        /// Reset to false in each Awake and set true when RaceStart begins.
        /// </summary>
        public static bool StartRace { get; protected set; }

        protected const string WeaponButton = "UseButton";
        protected PlayerController playerController;
        protected GameObject weaponButton;

        public static TutorialController Instance { get { return instance; } }

        protected static TutorialController instance { get; private set; }

        [UsedImplicitly]
        private void Awake()
        {
            StartRace = false;
            weaponButton = GameObject.Find(WeaponButton);

            // Each Awake overwrites the instance, so with several controllers the last one
            // awakened wins.
            instance = this;
        }

        protected void ShowWeaponButton(bool state = true)
        {
            weaponButton.SetActive(state);
        }

        protected void Move(string objectName, string parent)
        {
            var movedObject = GameObject.Find(objectName);
            // Passing false keeps the local position and scale, so the object is laid out relative
            // to the new parent canvas.
            movedObject.transform.SetParent(GameObject.Find(parent).transform, false);
        }

        protected void FadeIn()
        {
            Fade(0.5f);
        }

        protected void FadeOut()
        {
            Fade(0);
        }

        protected void Fade(float alpha)
        {
            var fade = GameObject.Find("TutorialFade").GetComponent<Image>();

            // Tweens the TutorialFade image to black at the given alpha over 0.1 seconds; FadeIn
            // uses 0.5 and FadeOut 0, which is fully clear.
            fade.DOColor(new Color(0, 0, 0, alpha), 0.1f);
        }

        public virtual void DisableAllTriggers()
        {
            // Killed triggers ignore later player contact and stop adjusting the time scale.
            foreach (var tutorialTrigger in GameObject.FindObjectsOfType<Triggers.TutorialTrigger>())
            {
                tutorialTrigger.Kill();
            }
        }

        protected IEnumerator RaceStart()
        {
            StartRace = true;

            // Polls once per frame until the scene controller has created the race, since it may
            // not exist yet when the coroutine starts.
            while (GameSceneController.Instance.Race == null)
                yield return null;

            GameSceneController.Instance.Race.Started += RaceOnStarted;
            GameSceneController.Instance.Race.LocalPlayerFinished += RaceOnFinished;

            while (GameSceneController.Instance.LocalPlayer == null)
                yield return null;

            playerController = GameSceneController.Instance.LocalPlayer;
            Subscribe(playerController);
        }

        protected virtual void Subscribe(PlayerController playerController)
        {
        }

        protected virtual void RaceOnFinished(int place, System.TimeSpan timeSpan)
        {
        }

        protected virtual void RaceOnStarted()
        {
        }
    }
}
