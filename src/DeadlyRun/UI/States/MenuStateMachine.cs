/*
 * Translates menu events into animator parameters, so that the animator's transitions choose the
 * UI state. Each trigger or bool is addressed by the ToString name of a UiTrigger or UiParam
 * member, so those names must match the animator's parameters exactly. Triggers start transitions,
 * and ScreenState clears them on entry. Bools hold lasting conditions that transitions read, and
 * several are read back here as properties by the states. Some calls also prepare data that a
 * state reads on entry, as ShowGameModeHintPopUp does.
 */
using System;
using System.Linq;
using Analytics;
using static DeadlyRun.Core.Players.Profile;
using DeadlyRun.Game.Players.Wallet;
using UnityEngine;

namespace DeadlyRun.UI.States
{
    public class MenuStateMachine
    {
        /// <summary>
        /// The animator's parameters hold all of this machine's state; no other fields are kept.
        /// </summary>
        readonly Animator animator;

        public MenuStateMachine(Animator animator)
        {
            this.animator = animator;
            // Hooks OnLevelUp to the profile's level event so that each level-up raises the
            // NotYetRewardedForLevelup flag.
            Level.LevelUp += OnLevelUp;
        }

        /// <summary>
        /// Each method in this group sets one trigger, which stays set until a transition uses it
        /// or ResetTriggers clears it.
        /// </summary>
        public void ShowSettings()
        {
            animator.SetTrigger(UiTrigger.ShowSettings.ToString());
        }

        public void ShowUnlockWeponSlotPopUp()
        {
            animator.SetTrigger(UiTrigger.ShowUnlockSlotPopUp.ToString());
        }

        public void ShowMessagePopUp()
        {
            animator.SetTrigger(UiTrigger.ShowMessagePopUp.ToString());
        }

        public void OnRaceClicked()
        {
            animator.SetTrigger(UiTrigger.RaceClicked.ToString());
        }

        public void OnBackClicked()
        {
            animator.SetTrigger(UiTrigger.BackClicked.ToString());
        }

        public void OnTutorialCalled()
        {
            animator.SetTrigger(UiTrigger.TutorialLevelCalled.ToString());
        }

        public void OnNextClicked()
        {
            animator.SetTrigger(UiTrigger.NextClicked.ToString());
        }

        public void SetFriendsWeaponState(bool state)
        {
            animator.SetBool(UiParam.FriendsWeaponState.ToString(), state);
        }

        /// <summary>
        /// Clears every UiTrigger, so a click made before a state change cannot fire a transition
        /// afterwards. ScreenState calls this on entry unless a state overrides resetTriggers, and
        /// ChestRoomState calls it on every entry.
        /// </summary>
        public void ResetTriggers()
        {
            // Enum.GetValues lists every member, so a trigger added to UiTrigger is covered
            // without changes here.
            foreach (UiTrigger trigger in Enum.GetValues(typeof(UiTrigger)).Cast<UiTrigger>())
            {
                try
                {
                    // With a null animator the call is skipped. An exception is logged for that
                    // trigger and the loop goes on to reset the rest.
                    animator?.ResetTrigger(trigger.ToString());
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public void OnOutsideClick()
        {
            animator.SetTrigger(UiTrigger.OutsideClick.ToString());
        }

        public void ShowNoAdsPopUp()
        {
            animator.SetTrigger(UiTrigger.ShowNoAdsPopUp.ToString());
        }

        public void ShowLobbyDisconectedPopUp()
        {
            animator.SetTrigger(UiTrigger.ShowLobbyDisconectedPopUp.ToString());
        }

        /// <summary>
        /// PopupDefaultState sets PopupShown when it is left and clears it when it is entered
        /// again.
        /// </summary>
        public void OnPopupShow()
        {
            animator.SetBool(UiParam.PopupShown.ToString(), true);
        }

        public void OnPopupHide()
        {
            animator.SetBool(UiParam.PopupShown.ToString(), false);
        }

        /// <summary>
        /// DefaultModalWindowState manages ModalWindowShown the same way.
        /// </summary>
        public void OnModalWindowShow()
        {
            animator.SetBool(UiParam.ModalWindowShown.ToString(), true);
        }

        public void OnModalWindowHide()
        {
            animator.SetBool(UiParam.ModalWindowShown.ToString(), false);
        }

        /// <summary>
        /// Maps each supported currency to its bank trigger; any other CurrencyType value throws
        /// ArgumentOutOfRangeException before a trigger is set.
        /// </summary>
        public void OnBankClicked(CurrencyType currency)
        {
            UiTrigger trigger;
            switch (currency)
            {
                case CurrencyType.CoinZ:
                    trigger = UiTrigger.CoinsBankClicked;
                    break;
                case CurrencyType.Teeth:
                    trigger = UiTrigger.TeethBankClicked;
                    break;
                case CurrencyType.Tickets:
                    trigger = UiTrigger.TicketsBankClicked;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(currency), currency, null);
            }


            animator.SetTrigger(trigger.ToString());
        }

        public void OnKeyClicked()
        {
            animator.SetTrigger(UiTrigger.KeyClicked.ToString());
        }

        public void OnMessagesClicked()
        {
            animator.SetTrigger(UiTrigger.OnMessagesClicked.ToString());
        }

        public void OnLeaderboardsClicked()
        {
            animator.SetTrigger(UiTrigger.OnLeaderboardsClicked.ToString());
        }

        public void OnQuestsClicked()
        {
            animator.SetTrigger(UiTrigger.QuestsClicked.ToString());
        }

        public void OnBoostersClicked()
        {
            animator.SetTrigger(UiTrigger.BoostersClicked.ToString());
        }

        public void OnCustomizeClicked()
        {
            animator.SetTrigger(UiTrigger.CustomizeClicked.ToString());
        }

        /// <summary>
        /// The RaceType is stored as its underlying integer, so the animator's conditions compare
        /// against the enum's numeric values.
        /// </summary>
        public void SetGameMode(RaceType type)
        {
            animator.SetInteger(UiParam.GameMode.ToString(), (int)type);
        }

        /// <summary>
        /// Sets IsFirstDailyReward, which is true when called without an argument.
        /// </summary>
        public void DeailyRewardIsFirst(bool state = true)
        {
            animator.SetBool(UiParam.IsFirstDailyReward.ToString(), state);
        }

        /// <summary>
        /// Seeds three start-up flags from the profile: unclaimed quests, an unrewarded level-up,
        /// and whether the zombie still has to be created (the inverse of ZombieCreated).
        /// </summary>
        public void InitMenuStartUp()
        {
            animator.SetBool(UiParam.HasNotRewardedQuests.ToString(), Core.Players.Profile.Quests.HasNotRewardedQuests);
            animator.SetBool(UiParam.NotYetRewardedForLevelup.ToString(), Core.Players.Profile.Level.NotYetRewardedForLevelUp);
            animator.SetBool(UiParam.ZombieNotCreatedYet.ToString(), !Core.Players.Profile.Tutorial.ZombieCreated);
        }

        /// <summary>
        /// OnQuestComplete and OnQuestClaimed raise and lower the same HasNotRewardedQuests flag;
        /// QuestsModalWindowState lowers it on each exit.
        /// </summary>
        public void OnQuestComplete()
        {
            animator.SetBool(UiParam.HasNotRewardedQuests.ToString(), true);
        }

        public void OnQuestClaimed()
        {
            animator.SetBool(UiParam.HasNotRewardedQuests.ToString(), false);
        }

        /// <summary>
        /// The level argument is not used; any level-up raises the flag until OnLevelUpRewardGot
        /// lowers it.
        /// </summary>
        public void OnLevelUp(int level)
        {
            animator.SetBool(UiParam.NotYetRewardedForLevelup.ToString(), true);
        }

        public void OnLevelUpRewardGot()
        {
            animator.SetBool(UiParam.NotYetRewardedForLevelup.ToString(), false);
        }

        public void SetAnimationIsOverTrigger()
        {
            animator.SetTrigger(UiTrigger.AnimationIsOver.ToString());
        }

        /// <summary>
        /// Fires MenuSceneLoaded and switches the InGame/InMenu pair to menu.
        /// </summary>
        public void OnMainMenuLoaded()
        {
            animator.SetTrigger(UiTrigger.MenuSceneLoaded.ToString());
            SetInGame(false);
        }

        public void SetTutorialRace(bool value)
        {
            animator.SetBool(UiParam.IsTutorialRace.ToString(), value);
        }

        /// <summary>
        /// Sets ReturnToLevelSelection true after any race except a TutorialRace, which sets it
        /// false; the race is read from the scene's GameSceneController.
        /// </summary>
        public void OnRaceComplete()
        {
            bool isTutorialRace = (global::Utils.SingletonMonoBehaviour<Game.GameSceneController>.Instance.Race is Game.TutorialRace);
            animator.SetBool(UiParam.ReturnToLevelSelection.ToString(), !isTutorialRace);
        }

        public void ResetReturnToLevelSelection()
        {
            animator.SetBool(UiParam.ReturnToLevelSelection.ToString(), false);
        }

        public void SetWeaponTutorial()
        {
            animator.SetBool(UiParam.WepaonTutorial.ToString(), true);
        }

        public void ResetWeaponTutorial()
        {
            animator.SetBool(UiParam.WepaonTutorial.ToString(), false);
        }

        public void OnChestClicked()
        {
            animator.SetTrigger(UiTrigger.ChestClicked.ToString());
        }

        public void OnArenaClicked()
        {
            animator.SetTrigger(UiTrigger.ArenaClicked.ToString());
        }

        /// <summary>
        /// Also marks the player as host, which LobbyEnterState reads to choose the player's own
        /// lobby.
        /// </summary>
        public void OnFriendsClicked()
        {
            animator.SetTrigger(UiTrigger.OnFriendsClicked.ToString());
            animator.SetBool(UiParam.PlayWithFriendsHost.ToString(), true);
        }

        public void OnSelectLevelClicked()
        {
            animator.SetTrigger(UiTrigger.OnLevelSelectClicked.ToString());
        }

        public void OnExitClicked()
        {
            animator.SetTrigger(UiTrigger.ExitClicked.ToString());
        }

        public void OnRaceStarted()
        {
            animator.SetTrigger(UiTrigger.StartRace.ToString());
        }

        public void SetRandomLevel(bool on)
        {
            animator.SetBool(UiParam.IsRandomLevel.ToString(), on);
        }

        public void BlockHud()
        {
            animator.SetBool(UiParam.BlockHudButtons.ToString(), true);
        }

        /// <summary>
        /// Read-back properties like this one query the animator's current value instead of a copy
        /// kept here.
        /// </summary>
        public bool IsHudBlocked => animator.GetBool(UiParam.BlockHudButtons.ToString());

        public void UnblockHud()
        {
            animator.SetBool(UiParam.BlockHudButtons.ToString(), false);
        }

        /// <summary>
        /// Fires LoadLevel and switches the InGame/InMenu pair to in-game.
        /// </summary>
        public void SetLoadLevel()
        {
            animator.SetTrigger(UiTrigger.LoadLevel.ToString());
            SetInGame(true);
        }

        /// <summary>
        /// The race type is stored before the trigger so that GameModeHintState finds it when its
        /// InitWindow runs.
        /// </summary>
        public void ShowGameModeHintPopUp(RaceType raceType)
        {
            GameModeHintState.raceType = raceType;
            animator.SetTrigger(UiTrigger.ShowGameModeHint.ToString());
        }

        public void SetRewardForAdvertising(bool val)
        {
            animator.SetBool(UiParam.RewardForAdvertisingShow.ToString(), val);
        }

        public void SetIsRace(bool val)
        {
            animator.SetBool(UiParam.IsRace.ToString(), val);
        }

        public bool IsRace => animator.GetBool(UiParam.IsRace.ToString());

        public void ShowQuestClosePopup()
        {
            animator.SetTrigger(UiTrigger.ShowCloseQuestPopUp.ToString());
        }

        public void Trigger(UiTrigger trigger)
        {
            animator.SetTrigger(trigger.ToString());
        }

        public void SetModalWindowsEnabled(bool value)
        {
            animator.SetBool(UiParam.ModalWindowsEnabled.ToString(), value);
        }

        /// <summary>
        /// InGame and InMenu are always written together as opposites.
        /// </summary>
        public void SetInGame(bool ingame)
        {
            animator.SetBool(UiParam.InGame.ToString(), ingame);
            animator.SetBool(UiParam.InMenu.ToString(), !ingame);
        }

        public void ClosePlayWithFriendsState()
        {
            animator.SetBool(UiParam.PlayWithFriendsState.ToString(), false);
        }

        public void OldFbAccountLoaded()
        {
            animator.SetBool(UiParam.OldFbAccountLoaded.ToString(), true);
        }

        public bool IsForceToLobby => animator.GetBool(UiParam.ForceToLobby.ToString());

        public bool IsPlayWithFriendsState => animator.GetBool(UiParam.PlayWithFriendsState.ToString());

        /// <summary>
        /// Also clears the host flag, so LobbyEnterState takes the guest branch and blocks the HUD.
        /// LobbyEnterState clears ForceToLobby on exit, and DefaultModalWindowState reads it to
        /// keep its stored window hidden.
        /// </summary>
        public void ForceToLobby()
        {
            animator.SetBool(UiParam.ForceToLobby.ToString(), true);
            animator.SetBool(UiParam.PlayWithFriendsHost.ToString(), false);
        }

        public void SetPlayWithFriendsState()
        {
            animator.SetBool(UiParam.PlayWithFriendsState.ToString(), true);
        }

        public void ResetForceToLobby()
        {
            animator.SetBool(UiParam.ForceToLobby.ToString(), false);
        }

        public bool isOldFbAccountLoaded => animator.GetBool(UiParam.OldFbAccountLoaded.ToString());

        public bool IsPlayWithFriendsHost => animator.GetBool(UiParam.PlayWithFriendsHost.ToString());

        public void LoadingComplete()
        {
            animator.SetTrigger(UiTrigger.LoadingComplete.ToString());
        }

        public void SetAutoLoadNextLevel(bool value)
        {
            animator.SetBool(UiParam.AutoLoadNextLevel.ToString(), value);
        }

        public void OnSetUnexit()
        {
            animator.SetTrigger(UiTrigger.Unexit.ToString());
        }

        /// <summary>
        /// Clears only the Unexit trigger, whereas ResetTriggers clears all of them.
        /// </summary>
        public void OnResetUnexit()
        {
            animator.ResetTrigger(UiTrigger.Unexit.ToString());
        }
    }
}
