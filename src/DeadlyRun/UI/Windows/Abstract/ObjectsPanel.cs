/*
 * Drives the main-menu side panel with the Customize, Boosters and Quests buttons. Appear shows,
 * hides or tutorial-highlights each button from the tutorial profile settings and slides the panel
 * in the first time. Every frame, Update sets one animator per booster type from whether the chest
 * holds that booster. A pulsing "new" badge follows the inventory's new-item flag through cloth
 * and weapon change events. Button clicks raise static events and then forward to the menu state
 * machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Assets.Source.DeadlyRun.Tutorial.Tools;
using DeadlyRun.Core.Players;
using DeadlyRun.Core.Players.Boosters;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Tools;
using DeadlyRun.Tutorial;
using DeadlyRun.UI.States;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using static DeadlyRun.Core.Players.Profile;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class ObjectsPanel : Window
    {
        /// <summary>
        /// Seconds used by Highlight and Unhighlight for the label fade.
        /// </summary>
        private const float HighlightDuration = 0.3f;

        /// <summary>
        /// None maps to no canvas group, so highlighting it does nothing.
        /// </summary>
        public enum LabelHighlightType
        {
            Boosters,
            Customize,
            Quests,
            None
        }

        /// <summary>
        /// Indexed by the integer value of BoosterType, so the list order must match the enum from
        /// Speed through Immortality.
        /// </summary>
        [SerializeField, EditorAssigned]
        private List<Animator> boosterAnimators;

        [SerializeField, EditorAssigned]
        private CanvasGroup boostersHighlight;

        [SerializeField, EditorAssigned]
        private Text boostersLabel;

        [SerializeField, EditorAssigned]
        private CanvasGroup customizeHighlight;

        [SerializeField, EditorAssigned]
        private Text customizeLabel;

        [SerializeField, EditorAssigned]
        private GameObject newBage;

        [SerializeField, EditorAssigned]
        private CanvasGroup questsHighlight;

        [SerializeField, EditorAssigned]
        private Text questsLabel;

        /// <summary>
        /// Set by the first Appear so the slide-in runs only once.
        /// </summary>
        private bool isShown;
        private GameObject fade;

        /// <summary>
        /// The three static events start with an empty handler, so raising them without subscribers
        /// does not throw.
        /// </summary>
        public static event Action CustomizeClicked = () => { };

        public static event Action BoostersClicked = () => { };

        public static event Action QuestsClicked = () => { };

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();

            // Run once at start so the badge is right before any inventory change event arrives.
            UpdateNewLable();

            Inventory.OnClothStateChanged += UpdateNewLable;
            Inventory.OnWeaponStateChanged += UpdateNewLable;
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Guarded because Inventory may be null by the time this object is destroyed.
            if(Inventory != null)
            {
                Inventory.OnClothStateChanged -= UpdateNewLable;
                Inventory.OnWeaponStateChanged -= UpdateNewLable;
            }
        }

        public void UpdateNewLable()
        {
            if(Inventory.HasNewCustomizeItems)
            {
                newBage.SetActive(true);
                // Existing tweens are killed first so repeated calls do not stack scale loops; -1
                // loops with Yoyo pulses between the current scale and 1.1 for 0.7 s each way.
                newBage.transform.DOKill();
                newBage.transform.DOScale(new Vector3(1.1f, 1.1f), 0.7f).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                newBage.SetActive(false);
                newBage.transform.DOKill();
            }
        }

        [UsedImplicitly]
        public void Update()
        {
            // Walks every booster type from Speed to Immortality each frame.
            var booster = BoosterType.Speed;
            while(booster <= BoosterType.Immortality)
            {
                // isZero is true when no chest entry's First equals this type, so a type missing
                // from the chest passes true to SwitchBoostersAnimation.
                bool isZero = Inventory.Chest.Boosters.All(tuple => tuple.First != booster);

                SwitchBoostersAnimation(booster, isZero);

                booster++;
            }
        }

        public void Appear()
        {
            // Each button's GameObject is the label's parent; the tutorial setting decides its
            // visibility and any highlight.
            ShowOrHideButton(
            customizeLabel.transform.parent.gameObject,
            TutorialShadeTarget.Cutomize,
            Profile.Tutorial.ShowCustomizeButton);

            ShowOrHideButton(
                boostersLabel.transform.parent.gameObject,
                TutorialShadeTarget.Boosters,
                Profile.Tutorial.ShowBoostersButton);

            ShowOrHideButton(
                questsLabel.transform.parent.gameObject,
                TutorialShadeTarget.Quests,
                Profile.Tutorial.ShowQuestsButton);

            // Button visibility is refreshed on every call, but the slide-in only on the first.
            if(isShown)
                return;

            // From() makes the panel start 300 units left of its current x and move back over 0.2
            // s.
            transform.DOLocalMoveX((transform.localPosition.x - 300f), 0.2f).From();

            isShown = true;
        }

        /// <summary>
        /// Hides the item only for DontShow; for Highlight it also starts the tutorial shade
        /// sequence matching the target and returns true, otherwise false.
        /// </summary>
        private bool ShowOrHideButton(GameObject item, TutorialShadeTarget target, ShowElementType showType, Action onClose = null)
        {
            if(showType == ShowElementType.DontShow)
            {
                item.SetActive(false);
            }
            else
            {
                item.SetActive(true);
            }

            if(showType == ShowElementType.Highlight)
            {
                if(target == TutorialShadeTarget.Cutomize)
                {
                    TutorialShade.Create(TutorialShadeSequence.Customize);
                }
                if(target == TutorialShadeTarget.Quests)
                {
                    TutorialShade.Create(TutorialShadeSequence.Quests);
                }
                if(target == TutorialShadeTarget.Boosters)
                {
                    TutorialShade.Create(TutorialShadeSequence.Boosters);
                }

                return true;
            }
            return false;
        }

        [UsedImplicitly]
        public void OnCustomizeClick()
        {
            // The static event is raised before the state machine handles the click; the other two
            // handlers follow the same order.
            CustomizeClicked();
            MenuFlowController.Instance.MenuStateMachine.OnCustomizeClicked();
        }

        [UsedImplicitly]
        public void OnQuestsClick()
        {
            QuestsClicked();
            MenuFlowController.Instance.MenuStateMachine.OnQuestsClicked();
        }

        [UsedImplicitly]
        public void OnBoostersClick()
        {
            BoostersClicked();
            MenuFlowController.Instance.MenuStateMachine.OnBoostersClicked();
        }

        public void Highlight(LabelHighlightType type)
        {
            CanvasGroup target = TypeToCanvasGroup(type);

            // Only None reaches this return, since it is the sole type TypeToCanvasGroup leaves
            // null.
            if(ReferenceEquals(target, null))
                return;

            target.DoAlpha(1f, HighlightDuration);
        }

        public void Unhighlight(LabelHighlightType type)
        {
            CanvasGroup target = TypeToCanvasGroup(type);

            if(ReferenceEquals(target, null))
                return;

            target.DoAlpha(0f, HighlightDuration);
        }

        private CanvasGroup TypeToCanvasGroup(LabelHighlightType type)
        {
            CanvasGroup target = null;

            switch(type)
            {
            case LabelHighlightType.Boosters:
                target = boostersHighlight;
                break;
            case LabelHighlightType.Customize:
                target = customizeHighlight;
                break;
            case LabelHighlightType.Quests:
                target = questsHighlight;
                break;
            }

            return target;
        }

        private void SwitchBoostersAnimation(BoosterType type, bool on)
        {
            Animator animator = boosterAnimators[(int)type];
            if(!animator.isActiveAndEnabled)
                return;

            // Sets the requested trigger and clears the opposite one, so a trigger left pending
            // from an earlier frame cannot fire after the state changes.
            animator.SetTrigger(BoolToStr(on));
            animator.ResetTrigger(BoolToStr(!on));
        }

        private string BoolToStr(bool on)
        {
            return on ? "On" : "Off";
        }
    }
}
