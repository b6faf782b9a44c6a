/*
 * Defines the menu tutorial sequences, each an ordered list of TutorialShadeOptions steps plus
 * optional start and complete callbacks. Every static property builds a new instance on each read,
 * so callers get their own list and can't affect later reads. The callbacks stay private and are
 * set only inside these properties; OnStart and OnComplete run them and do nothing where none was
 * set. The callbacks act on the shared Profile, either granting a tutorial key or recording which
 * tutorial was finished, and on MenuSceneController's local-game flag.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Core.Players;
using DeadlyRun.Menu.Controllers;
using DeadlyRun.Tutorial;
using DeadlyRun.Utils;

namespace DeadlyRun.Assets.Source.DeadlyRun.Tutorial.Tools
{
    public class TutorialShadeSequence
    {
        /// <summary>
        /// The chest tutorial needs a key to open a chest, so its start callback grants one before
        /// the steps begin.
        /// </summary>
        public static TutorialShadeSequence Chest {
            get {
                var result = new TutorialShadeSequence();
                result.startAction = () =>
                {
                    // A key is granted only when the player has none: with 0 keys they get 1, and
                    // with 2 keys nothing changes, so repeated starts can't pile up tutorial keys.
                    if (Profile.Inventory.Keys == 0)
                    {
                        Profile.Inventory.AddKeys(1, Analytics.CurrencyItemType.Tutorial);
                    }
                };
                result.completeAction = () =>
                {
                    Profile.Tutorial.OnChestTutorialComplete();
                };
                // Steps are stored in the order listed here; the caller that reads Options decides
                // how they are shown.
                result.Options = new List<TutorialShadeOptions>()
                {
                    TutorialShadeOptions.ChestsPreview, TutorialShadeOptions.ChestsButton, TutorialShadeOptions.ChestsWindow,
                    TutorialShadeOptions.ChestsClick, TutorialShadeOptions.CollectChestRewardClick
                };
                return result;
            }
        }

        public static TutorialShadeSequence Weaponry
        {
            get
            {
                var result = new TutorialShadeSequence();
                result.Options = new List<TutorialShadeOptions>()
                    {
                        TutorialShadeOptions.PlayButton,
                        TutorialShadeOptions.WeaponryWindow,
                        TutorialShadeOptions.StartWeapons,
                        TutorialShadeOptions.Reroll,
                        TutorialShadeOptions.StartRace

                    };
                // The start callback switches the menu to local game mode; WeaponryWindow.Init
                // sets the same flag back to false, so the final value depends on which of the two
                // runs last.
                result.startAction = () => GameGlobalMonoBehaviour<MenuSceneController>.Instance.IsLocalGameMode = true;
                result.completeAction = () =>
                {
                    Profile.Tutorial.OnWeponryWindowTutorialComplete();
                };
                return result;
            }
        }
        /// <summary>
        /// No start callback is set here, so OnStart does nothing for this sequence.
        /// </summary>
        public static TutorialShadeSequence Customize
        {
            get
            {
                var result = new TutorialShadeSequence();
                result.completeAction = () =>
                {
                    Profile.Tutorial.OnCustomizeTutorialComplete();
                };
                result.Options = new List<TutorialShadeOptions>()
                {
                    TutorialShadeOptions.PreCustomizeButton,
                    TutorialShadeOptions.CustomizeButton,
                    TutorialShadeOptions.CustomizeWindow,
                    TutorialShadeOptions.WeaponsHint


                };
                return result;
            }
        }
        public static TutorialShadeSequence Quests
        {
            get
            {
                var result = new TutorialShadeSequence();
                result.completeAction = () =>
                {
                    Profile.Tutorial.OnQuestsTutorialComplete();
                };
                result.Options = new List<TutorialShadeOptions>()
                    {
                        TutorialShadeOptions.ForQuestsButton, TutorialShadeOptions.InsideQuests
                    };
                return result;
            }
        }
        public static TutorialShadeSequence Boosters
        {
            get
            {
                var result = new TutorialShadeSequence();
                result.completeAction = () =>
                {
                    Profile.Tutorial.OnBoostersTutorialComplete();
                };
                result.Options = new List<TutorialShadeOptions>()
                    {
                        TutorialShadeOptions.ForBoostersButton, TutorialShadeOptions.InsideBoosters
                    };
                return result;
            }
        }
        public static TutorialShadeSequence Arena
        {
            get
            {
                var result = new TutorialShadeSequence();
                result.completeAction = () =>
                {
                    Profile.Tutorial.OnArenaTutorialComplete();

                };
                result.Options = new List<TutorialShadeOptions>()
                {
                    TutorialShadeOptions.ArenaButton, TutorialShadeOptions.InsideArena, TutorialShadeOptions.TicketShop,TutorialShadeOptions.RaceArena
                };
                // Like Weaponry, the arena tutorial switches to local game mode when it starts.
                result.startAction = () => GameGlobalMonoBehaviour<MenuSceneController>.Instance.IsLocalGameMode = true;
                return result;
            }
        }
        public static TutorialShadeSequence Pwf
        {
            get
            {
                var result = new TutorialShadeSequence();
                result.completeAction = () =>
                {
                    Profile.Tutorial.OnFriendsTutorialComplete();

                };
                result.Options = new List<TutorialShadeOptions>()
                {
                    TutorialShadeOptions.PrePwf,
                    TutorialShadeOptions.PwfButton, TutorialShadeOptions.PwfWindow,
                    TutorialShadeOptions.PwfFindFriendHint, TutorialShadeOptions.PwfWindowEnd
                };
                return result;
            }
        }

        /// <summary>
        /// Public and mutable; a sequence made with plain new, and not through a property, leaves
        /// this null.
        /// </summary>
        public List<TutorialShadeOptions> Options;

        /// <summary>
        /// Both stay null unless a static property assigns them, which is why OnStart and
        /// OnComplete check before invoking.
        /// </summary>
        private Action
            startAction,
            completeAction;

        public void OnStart()
        {
            if (startAction != null)
            {
                startAction();
            }
        }

        public void OnComplete()
        {
            if (completeAction != null)
            {
                completeAction();
            }
        }
    }
}
