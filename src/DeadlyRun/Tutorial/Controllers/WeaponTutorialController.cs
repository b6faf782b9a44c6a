/*
 * Runs the weapon tutorial scene. Start gives the profile the configured weapons and begins race
 * setup, and Subscribe shortens the player's weapon cooldown to weaponCooldownTime. Each
 * ShowWeaponTutorial call, the first coming from a trigger, slows time to a halt, lifts the weapon
 * button onto the tutorial canvas with a hint and waits for one item use. OnItemUsed then restores
 * the layout and time and schedules the next hint after one cooldown, until tutorialNum reaches
 * tutorialsCount. DisableAllTriggers cancels the pending tweens.
 */
using System.Collections.Generic;
using DeadlyRun.Configs;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Game.Players;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Game;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using Utils;

namespace DeadlyRun.Tutorial.Controllers
{
    public class WeaponTutorialController : TutorialController
    {
        private const string TutorialCanvas = "TutorialCanvas";
        private const string Canvas = "Canvas";

        [EditorAssigned]
        [SerializeField]
        private TutorialHeroPanel TutorialHeroPanel;

        [EditorAssigned]
        [SerializeField]
        private GameObject WeaponTutorialPrefab;

        [SerializeField]
        [EditorAssigned]
        private GameObject WeaponTutorialPrefab2;

        [SerializeField]
        [EditorAssigned]
        private int tutorialsCount = 3;

        /// <summary>
        /// Number of hints shown so far; 0 selects the first prefab, and any later value selects
        /// the second.
        /// </summary>
        private int tutorialNum;
        private GameObject jumpButton;
        private GameObject currentTutor;

        [SerializeField]
        [EditorAssigned]
        private List<PlayerItemType> playerWeapons;

        [SerializeField]
        [EditorAssigned]
        private float weaponCooldownTime = 7;

        /// <summary>
        /// Kept so a new time-scale tween, or DisableAllTriggers, can kill the running one before
        /// it finishes.
        /// </summary>
        private Tween timescaleTween;
        private Tween nextTutorialCall;
        private Triggers.TutorialTrigger trigger;

        public static WeaponTutorialController Instance
        {
            get { return TutorialController.instance as WeaponTutorialController; }
        }

        [UsedImplicitly]
        private void Start()
        {
            ShowWeaponButton(false);

            Core.Players.Profile.Tutorial.OnWeaponsTutorialStart();
            
            // Copies the configured list, so later changes to the profile's weapons do not alter
            // the serialized field.
            Core.Players.Profile.Weapons = new List<PlayerItemType>(playerWeapons);
            weaponButton.GetComponent<WeaponButton>().SkipFirstTiming = true;

            StartCoroutine(RaceStart());
        }

        protected override void Subscribe(PlayerController playerController)
        {
            // Percent effect that brings cooldown to weaponCooldownTime. Example: cooldown = 10 and
            // target 7 gives -100*(3)/10 = -30, and 10 reduced by 30% is 7. This divides by
            // cooldown, so cooldown must not be 0.
            float cooldown = playerController.Values.Get(PlayerParam.WeaponCooldownTime);
            playerController.Values.ActivateEffect(new Effect(
                    PlayerParam.WeaponCooldownTime,
                    -100 * (cooldown - weaponCooldownTime) / cooldown));
        }

        public override void DisableAllTriggers()
        {
            base.DisableAllTriggers();

            // Stops any running time-scale tween and the pending next hint so they cannot leave
            // time frozen or restart it after the triggers are disabled.
            timescaleTween?.Kill();
            nextTutorialCall?.Kill();
        }

        public void ShowWeaponTutorial()
        {
            if (this == null)
                return;

            // Runs on unscaled time through SetUpdate(true); otherwise the tween would stall as it
            // lowers Time.timeScale toward 0.
            timescaleTween = DOVirtual.Float(1, 0, 1.5f,
                value => Time.timeScale = value)
                    .SetUpdate(true)
                    .SetEase(Ease.OutExpo);

            FadeIn();

            ShowWeaponButton();
            Move(WeaponButton, TutorialCanvas);

            if (tutorialNum == 0)
                currentTutor = Instantiate(WeaponTutorialPrefab);
            else
                currentTutor = Instantiate(WeaponTutorialPrefab2);

            currentTutor.transform.SetParent(
                GameObject.Find(TutorialCanvas).transform, false);

            // Subscribed again for each hint and removed in OnItemUsed, so each hint reacts to
            // exactly one item use.
            playerController.ItemUsed += OnItemUsed;

            tutorialNum++;
        }

        private void OnItemUsed(PlayerItemType type)
        {
            playerController.ItemUsed -= OnItemUsed;
            Move(WeaponButton, Canvas);

            FadeOut();

            Destroy(currentTutor);

            // Kills the slowing tween first, so it cannot keep lowering the time scale while this
            // one raises it back to 1.
            timescaleTween?.Kill();
            timescaleTween = DOVirtual.Float(0, 1, 1.5f,
                value => Time.timeScale = value)
                    .SetUpdate(true)
                    .SetEase(Ease.InExpo);


            // With tutorialsCount = 3, tutorialNum is 1 after the first hint and 2 after the
            // second, and each schedules another. After the third it is 3, so no more hints are
            // scheduled, giving three in total.
            if (tutorialNum < this.tutorialsCount)
            {
                // The delay equals the current cooldown, so the next hint appears once the weapon
                // can be used again.
                nextTutorialCall = DOVirtual.DelayedCall(
                    playerController.Values.Get(PlayerParam.WeaponCooldownTime),
                    ShowWeaponTutorial);
            }
        }
    }
}
