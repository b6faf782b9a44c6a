/*
 * Runs the jump tutorial scene. Start hides the jump and weapon buttons, records the tutorial
 * start and, after StartTutorialDelay, shows a greeting panel whose completion begins the shared
 * race setup. Triggers then call StartJumpTutorial or ObstacleTutorial, which dim the screen, move
 * the jump button onto the tutorial canvas and add a hint prefab. The local player's next jump
 * ends the trigger and puts the button back on the main canvas.
 */
using System;
using DeadlyRun.UI.Game;
using DG.Tweening;
using Gameplay.Appear;
using JetBrains.Annotations;
using UnityEngine;
using Utils;

namespace DeadlyRun.Tutorial.Controllers
{
    public class JumpTutorialController : TutorialController
    {
        private const string TutorialCanvas = "TutorialCanvas";
        private const string JumpButton = "JumpButton";
        private const string Canvas = "Canvas";

        [EditorAssigned]
        [SerializeField]
        private TutorialHeroPanel TutorialHeroPanel;

        [EditorAssigned]
        [SerializeField]
        private GameObject JumpTutorialPrefab;

        [EditorAssigned]
        [SerializeField]
        private GameObject ObstacleTutorialPrefab;

        [EditorAssigned]
        [SerializeField]
        private float StartTutorialDelay;

        private GameObject jumpButton;
        private GameObject currentTutor;

        public static JumpTutorialController Instance
        {
            get { return TutorialController.instance as JumpTutorialController; }
        }

        [UsedImplicitly]
        private void Start()
        {
            // The button is looked up while still active, since GameObject.Find does not return
            // inactive objects; the reference is kept so it can be shown again later.
            jumpButton = GameObject.Find(JumpButton);
            jumpButton.SetActive(false);

            ShowWeaponButton(false);
            Core.Players.Profile.Tutorial.OnJumpTutorialStart();

            DOVirtual.DelayedCall(
                StartTutorialDelay, ShowStartHint);
        }

        private void ShowStartHint()
        {
            // Unity makes destroyed objects compare equal to null, so this skips the hint when the
            // controller is gone before the delay ends.
            if (this == null)
                return;

            var hint = UnityEngine.Object.Instantiate(TutorialHeroPanel);
            hint.transform.SetParent(GameObject.Find(TutorialCanvas).transform, false);
            hint.Show(new System.Collections.Generic.List<string> { "Hi there!\nAre you ready to start?" });

            hint.OnComplete += () => StartCoroutine(RaceStart());
        }

        protected override void RaceOnFinished(int place, TimeSpan timeSpan)
        {
        }

        protected override void RaceOnStarted()
        {
        }

        public void StartJumpTutorial(Triggers.TutorialTrigger trigger)
        {
            FadeIn();

            jumpButton.SetActive(true);
            Move(JumpButton, TutorialCanvas);

            currentTutor = Instantiate(JumpTutorialPrefab);
            currentTutor.transform.SetParent(
                GameObject.Find(TutorialCanvas).transform, false);

            // Each call adds a new handler that is never removed; OnPlayerJump checks Started, so
            // jumps after the trigger has ended do nothing.
            GameSceneController.Instance.LocalPlayer.PlayerJumped += () => OnPlayerJump(trigger);
        }

        public void ObstacleTutorial(Triggers.TutorialTrigger trigger, float controlDelay)
        {
            FadeIn();

            // The inner "Button" child is switched on only after controlDelay seconds, so the hint
            // shows before the jump control appears.
            DOVirtual.DelayedCall(controlDelay, () =>
            {
                jumpButton.transform.FindChild("Button").gameObject.SetActive(true);
            });
            Move(JumpButton, TutorialCanvas);

            currentTutor = Instantiate(ObstacleTutorialPrefab);
            currentTutor.transform.SetParent(
                GameObject.Find(TutorialCanvas).transform, false);

            GameSceneController.Instance.LocalPlayer.PlayerJumped += () => OnPlayerJump(trigger);
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so currentTutor can still be queried for
        /// its SideAppear component below.
        /// </summary>
        public void OnPlayerJump(Triggers.TutorialTrigger trigger)
        {
            if (!trigger.Started)
                return;

            Destroy(currentTutor);

            trigger.End();

            Move(JumpButton, Canvas);

            FadeOut();
            currentTutor.GetComponent<SideAppear>()?.Remove();
        }
    }
}
