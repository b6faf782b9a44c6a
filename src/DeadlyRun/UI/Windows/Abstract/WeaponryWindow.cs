/*
 * Runs the pre-race weapon lottery: Init unlocks slots, fills the lottery balls with random weapon
 * images and calls Roll, which picks one weapon per slot plus one for the extra slot from a seeded
 * random sequence and schedules StopRolling to reveal them. Reroll and OnClick restart or cut
 * short that animation, and StartRace drops the extra pick unless that slot was unlocked, then
 * hands the weapons to Profile. The static additionalSlot flag carries the unlock across window
 * instances until a race starts. In play-with-friends mode Init subscribes to lobby events, host
 * or guest side, and OnDestroy removes those handlers.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Core.Players;
using DeadlyRun.Data;
using DeadlyRun.Game;
using DeadlyRun.Game.Items.PlayerItems;
using DeadlyRun.Menu.Controllers;
using DeadlyRun.PlayFabIntegration.Lobby;
using DeadlyRun.Tools;
using DeadlyRun.Tutorial;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Lobby;
using DeadlyRun.UI.States;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class WeaponryWindow : Window
    {
        /// <summary>
        /// Holds activeSlots + 1 picks after each Roll; the last entry belongs to the extra slot.
        /// </summary>
        private readonly List<PlayerItemType> chosen = new List<PlayerItemType>();
        [SerializeField, EditorAssigned] private List<Rigidbody2D> balls;
        private int activeSlots;
        [SerializeField, EditorAssigned] private RerollButton rerollButton;
        private readonly float RollTime = 1f;
        private int currentRerollsCount = 0;
        private Tween delayedCall;
        [SerializeField, EditorAssigned] private LotteryForce lottery;
        [SerializeField, EditorAssigned] private Text rerollPrice;
        [SerializeField, EditorAssigned] private List<WeaponSlot> slots;

        /// <summary>
        /// slots must have more than activeSlots entries, because index activeSlots is used for the
        /// extra slot.
        /// </summary>
        public void Init(int activeSlots)
        {
            this.activeSlots = activeSlots;
            GameGlobalMonoBehaviour<MenuSceneController>.Instance.IsLocalGameMode = false;

            for (int i = 0; i < activeSlots; i++)
            {
                slots[i].Unlock();
            }

            // Both branches unlock the extra slot; when it hasn't been unlocked yet it also shows
            // the ad option that leads to ShowUnlockWindow.
            if (additionalSlot)
            {
                slots[activeSlots].Unlock();
            }
            else
            {
                slots[activeSlots].Unlock();

                 slots[activeSlots].ActivateAd();
            }

            List<PlayerItemType> available = Profile.Inventory.CurrentlyAvailableWeapons;

            // Each ball's image is a random weapon for looks only; any exception is logged per
            // ball, so one bad weapon doesn't stop the remaining balls.
            balls.ForEach(ball =>
            {
                try
                {
                    ball.transform.GetChild(0).GetComponent<Image>().sprite = WeaponsInfo.Instance.GetWeaponByType(available.RandomElement()).Image;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });

            rerollPrice.text = GameValues.RerollCost(Profile.Level.Level).ToString();

            Roll();

            // A guest watches its lobby connection, while the host watches other users joining and
            // leaving so it can update the start panel.
            if (GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsPlayWithFriendsState)
            {
                if (!GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsPlayWithFriendsHost)
                {
                    PlayFabLobbyController.Instance.Foreign.OnDisconnected += OnDisconnect;
                }
                else
                {
                     PlayFabLobbyController.Instance.Own.OnOtherUserConnected += OnPlayerOtherConnected;
                     PlayFabLobbyController.Instance.Own.OnOtherUserDisconnected += OnPlayerOtherDisconnected;
                }
            }
        }

        private void OnPlayerOtherConnected(PlayFabIntegration.PlayFabFriend friend)
        {
             // With more than one player in the host's lobby, true is passed as the second
             // argument, matching the player-count check in UpdateNextButton.
             if (PlayFabLobbyController.Instance.Own.Players.Count > 1)
                 FindObjectOfType<NextButton>()?.ShowStartFriendsPanel(false, true);
        }
        private void OnPlayerOtherDisconnected(PlayFabIntegration.PlayFabFriend friend)
        {
             if (PlayFabLobbyController.Instance.Own.Players.Count < 2)
                 FindObjectOfType<NextButton>()?.ShowStartFriendsPanel(false, false);
        }

        private void OnDisconnect(PlayFabLobby.DisconectReason disconectReason)
        {
            // A disconnect caused by the race starting is expected and ignored.
            if (disconectReason == PlayFabLobby.DisconectReason.RaceStart) return;
            DisconnectedFromLobbyPopUpWindow.DisconectReason = disconectReason;
            // The window goes back first and the popup is queued on Closed, so it appears only
            // after this window has finished closing.
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnBackClicked();
            Closed += () => GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowLobbyDisconectedPopUp();
        }

        /// <summary>
        /// Animation and weapon choice are separate: the balls only spin for RollTime seconds,
        /// while the real picks are made at once below.
        /// </summary>
        private void Roll()
        {
            balls.ForEach(ball => LotteryForce.PushBall(ball,15,300));
            rerollButton.HideText();
            lottery.gameObject.SetActive(true);
            delayedCall = DOVirtual.DelayedCall(RollTime, StopRolling);

            chosen.Clear();
            var available = Profile.Inventory.CurrentlyAvailableWeapons;
            // Seeding from the profile makes the picks repeatable for a given seed; MakeReroll and
            // StartRace refresh it so the next roll differs.
            UnityEngine.Random.seed = Profile.Data.RandomSeed;
            // Uses <= to make one pick more than activeSlots: with activeSlots 3 there are 4
            // picks. An empty available list makes available[index] throw.
            for (int i = 0; i <= activeSlots; i++)
            {
                int index = UnityEngine.Random.Range(0, available.Count);
                var type = available[index];
                chosen.Add(type);
            }
        }

        /// <summary>
        /// Clearing delayedCall tells OnClick the roll has already stopped.
        /// </summary>
        private void StopRolling()
        {
            delayedCall = null;
            rerollButton.SetText(GameGlobalMonoBehaviour<MenuSceneController>.Instance.GameMode.RerollsAreFree);
            lottery.gameObject.SetActive(false);
            for (int i = 0; i <= activeSlots; i++)
            {
                // Slot reveals are staggered: slot 0 at 0.1 s, slot 1 at 0.3 s, slot 2 at 0.5 s.
                slots[i].Show(WeaponsInfo.Instance.GetWeaponByType(chosen[i]).Image, 0.1f + 0.2f * i);
            }
        }

        [UsedImplicitly]
        public void OnClick()
        {
            // Skips the remaining animation; the tween is killed first so StopRolling isn't called
            // a second time when the delay ends.
            if (delayedCall != null)
            {
                delayedCall.Kill();
                StopRolling();
            }
        }

        [UsedImplicitly]
        public void ShowUnlockWindow()
        {
            GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowUnlockWeponSlotPopUp();
            // The popup state runs this action on confirmation; it sets the static flag, so the
            // extra pick is kept at StartRace.
            UnlockWeaponSlotPopUpState.Action = new Action(() =>
            {
                slots[activeSlots].AnimateAdBlock();
                additionalSlot = true;
            });

        }

        [UsedImplicitly]
        public void Reroll()
        {
            if (GameGlobalMonoBehaviour<MenuSceneController>.Instance.GameMode.RerollsAreFree)
            {
                MakeReroll();
            }
            else
            {
                // Without free rerolls the reroll happens only if the wallet purchase succeeds;
                // any other result leaves the current picks.
                if (Profile.Wallet.BuyReroll() == DeadlyRun.Game.Players.Wallet.BuyResult.Successfull)
                {
                    MakeReroll();
                }
            }
        }

        private void MakeReroll()
        {
            // currentRerollsCount is only incremented here.
            currentRerollsCount++;
            slots.ForEach(slot => slot.Reset());
            Profile.Data.RefreshSeed();
            Roll();
        }

        /// <summary>
        /// Static, so it is shared by every WeaponryWindow and outlives this one; only StartRace
        /// resets it.
        /// </summary>
        private static bool additionalSlot = false;

        public override void OnBackAction()
        {
            // Only a guest in a friends lobby leaves it on back, with Self as the reason; a host
            // keeps its lobby.
            if (GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsPlayWithFriendsState)
            {
                if (!GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsPlayWithFriendsHost)
                {
                    PlayFabLobbyController.Instance.Foreign.Disconect(PlayFabLobby.DisconectReason.Self);
                }
            }
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Foreign is checked because a host may have no foreign lobby; removing handlers that
            // were never added has no effect on C# events.
            if (PlayFabLobbyController.Instance.Foreign != null)
            {
                PlayFabLobbyController.Instance.Foreign.OnDisconnected -= OnDisconnect;
            }
            PlayFabLobbyController.Instance.Own.OnOtherUserConnected -= OnPlayerOtherConnected;
            PlayFabLobbyController.Instance.Own.OnOtherUserDisconnected -= OnPlayerOtherDisconnected;
            delayedCall.Kill();
        }

        public void ConnectToFriendsRace()
        {
            // Popups are blocked and input is frozen during the 3-second countdown, then
            // re-enabled just before the race starts.
            GameGlobalMonoBehaviour<PlayFabIntegration.PlayFabListeningController>.Instance.CanShowPopUps = false;
            FindObjectOfType<NextButton>().ShowCountdownFriendsPanel();
            InteractiveBlocker.Block();
            DOVirtual.DelayedCall(3, () =>
            {
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnNextClicked();
                GameGlobalMonoBehaviour<PlayFabIntegration.PlayFabListeningController>.Instance.CanShowPopUps = true;
                StartRace();
            });
        }

        protected override void InternalNextAction()
        {
            StartRace();
        }

        private void StartRace()
        {
            // On failure the next-click flag is cleared so the player can try again.
            bool startingResult = GameGlobalMonoBehaviour<MenuFlowController>.Instance.TryToStartRace(true);
            if (!startingResult)
            {
                OnNextClickedActionPerformed = false;
                return;
            }

            // Finishes the roll animation if it is still running, so the slots show the weapons
            // being used.
            OnClick();
            if (!additionalSlot)
            {
                // Drops the extra slot's pick, for example 4 picks become 3 weapons when
                // activeSlots is 3.
                chosen.RemoveAt(chosen.Count - 1);
            }

            additionalSlot = false;
            Profile.Weapons = chosen;
            Profile.Data.RefreshSeed();

            GameGlobalMonoBehaviour<MenuFlowController>.Instance.HideNextButton();
        }

        public override void UpdateNextButton(NextButton nextButton)
        {
            // Separate if blocks, one per mode type; the friends panel gets whether this player is
            // a guest and whether the host's lobby has more than one player.
            if (GameGlobalMonoBehaviour<MenuSceneController>.Instance.GameMode is UI.Game.FriendsMode)
            {
                nextButton.ShowStartFriendsPanel(!GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.IsPlayWithFriendsHost, (PlayFabLobbyController.Instance.Own.Players.Count > 1));
            }
            if (GameGlobalMonoBehaviour<MenuSceneController>.Instance.GameMode is RaceMode)
            {
                nextButton.ShowRacePanel();
            }
            if (GameGlobalMonoBehaviour<MenuSceneController>.Instance.GameMode is ArenaMode)
            {
                // While the arena tutorial is available the ticket panel is shown instead of the
                // coin one.
                if (Profile.Tutorial.IsArenaTutorialAvailable)
                {
                    nextButton.ShowArenaForTicketPanel();
                }
                else
                {
                    nextButton.ShowArenaForCoinsPanel();
                }
            }

        }
    }
}
