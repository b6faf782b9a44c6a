/*
 * Runs one chest room round after another. ActivateChests builds the reward queue, resets every
 * chest view and sometimes turns one random chest into a silver chest that opens after a watched
 * ad. Opening a chest goes through GetReward. It spawns a RewardWindow that grows out of the chest
 * while this window's canvas fades out. Claim, back, next or a click on the reward image all end
 * in CloseRewardWindow, which grants the rewards, fades the room back in and starts a new round
 * once activeChests reaches zero. isGettingReward blocks further chest clicks from GetReward until
 * that fade-in ends.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Configs;
using DeadlyRun.Controllers;
using DeadlyRun.Core;
using DeadlyRun.Core.Players;
using DeadlyRun.Data;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Game.Players.Wallet;
using DeadlyRun.Tools;
using DeadlyRun.Tools.Ads;
using DeadlyRun.UI.Components.Indicators;
using DeadlyRun.UI.Components.Views;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class ChestRoomWindow : Window
    {
        /// <summary>
        /// Length in seconds of every reward-window move and scale and of both canvas fades.
        /// </summary>
        private const float FadeDuration = 0.4f;

        /// <summary>
        /// Faded to alpha 0 while a reward is shown and back to 1 in CloseRewardWindow.
        /// </summary>
        [UnityEngine.SerializeField][EditorAssigned] private CanvasGroup canvasGroup;

        [SerializeField]
        [EditorAssigned]
        private List<ChestView> chests;

        [SerializeField]
        [EditorAssigned]
        private KeyIndicator keys;

        [UnityEngine.SerializeField][EditorAssigned] private Text keysPrice;
        [SerializeField]
        [EditorAssigned]
        private RewardWindow rewardsPrefab;

        [SerializeField]
        [EditorAssigned]
        private GameObject skullPanel;



        [SerializeField]
        [EditorAssigned] 
        private Toggle keyToggle;

        private NavigationButton claimButton;
        private NavigationButton backButton;
        /// <summary>
        /// World position of the last opened chest, so CloseRewardWindow can shrink the popup back
        /// into it.
        /// </summary>
        private Vector3 chestPosition;
        private RewardWindow rewardWindow;
        private MenuFlowController menuFlowController;
        /// <summary>
        /// Set in GetReward and cleared only when the fade-in in CloseRewardWindow completes; both
        /// chest click handlers return early while it is true.
        /// </summary>
        private bool isGettingReward;
      
        /// <summary>
        /// Reward sets for the current round; normal chests always take the set at index 0.
        /// </summary>
        private List<List<Reward>> rewards;

        /// <summary>
        /// Raised only for chests paid with a key, not for the silver ad chest.
        /// </summary>
        public static event Action OnChestOpened;



        /// <summary>
        /// Set by Init. When true, Start hides the back button and skips CheckKeys, and the first
        /// GetReward clears it and shows the back button again.
        /// </summary>
        private bool forceTransition;

        /// <summary>
        /// Set held back for the silver chest, or null when this round has none.
        /// </summary>
        private List<Reward> adRewards;

        private const float SILVER_CHEST_POSSIBILITY = 0.2f;

        /// <summary>
        /// Takes effect only if called before Start, since Start reads forceTransition.
        /// </summary>
        public void Init(bool hideBackButton)
        {
            forceTransition = hideBackButton;
        }

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();

            keysPrice.text = GameValues.KeysCost().ToString();
            menuFlowController = Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance;

            // Every chest starts on the key handler; ActivateChests later swaps the handler on the
            // silver chest only.
            chests.ForEach(view => view.ChestClicked += OnChestClicked);

            ActivateChests();

            // From() makes the key indicator pop in from zero scale to its current scale.
            keys.transform.DOScale(Vector3.zero, 0.3f).From().SetEase(Ease.OutBack);

            if (forceTransition)
            {
                menuFlowController.HideBackButton();
            }
            else
            {
                CheckKeys();
            }
        }

        private void ActivateChests()
        {
            // Resets the count of unopened chests that CloseRewardWindow checks before starting a
            // new round.
            activeChests = 9;

            rewards = RewardHelper.GenerateChestsRewards();

            for (var i = 0; i < chests.Count; i++)
            {
                var view = chests[i];
                view.Reset();
            }

            // A silver chest can appear only after the chest tutorial and when an ad is available
            // at round start. With Random.value below 0.2, that is roughly one round in five.
            if (Profile.Tutorial.IsChestsTutorialComplete)
            {
                if (AdController.Video.IsAvailable)
                {
                    if ( UnityEngine.Random.value < SILVER_CHEST_POSSIBILITY)
                    {
                        // Picks the first set that holds no Teeth reward. If every set has Teeth,
                        // adRewards is not assigned here and no chest turns silver.
                        foreach (var rewardSet in rewards)
                        {
                            var hasTeeth = false;

                            foreach (var reward in rewardSet)
                            {
                                if (reward.Type == RewardType.Teeth)
                                {
                                    hasTeeth = true;
                                }
                            }

                            if (!hasTeeth)
                            {
                                adRewards = rewardSet;
                                break;
                            }
                        }


                        if (adRewards != null)
                        {
                            // Removed from the queue so that no key-paid chest also hands out this
                            // set.
                            rewards.Remove(adRewards);

                            var chest = chests.RandomElement();
                            chest.SetSilver();
                            // Swapping the handler makes this chest ask for an ad instead of a
                            // key.
                            chest.ChestClicked -= OnChestClicked;
                            chest.ChestClicked += OnAdChestClicked;
                        }
                    }
                }
            }
        }

        [UsedImplicitly]
        public void OnBuyClicked()
        {
            if (Profile.Wallet.BuyKeys() == BuyResult.Successfull)
            {
                keyToggle.isOn = false;
            }
        }

        [UsedImplicitly]
        public void OpenSkullPanel(bool on)
        {
            skullPanel.gameObject.SetActive(on);
        }



        /// <summary>
        /// Chests left unopened in this round; GetReward decrements it.
        /// </summary>
        private int activeChests = 9;

        void OnAdChestClicked(ChestView chest)
        {
            if (isGettingReward)
            {
                return;
            }

            // With no ad available the chest stays silver and a no-ads popup is shown.
            if (!AdController.Video.IsAvailable)
            {
                Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.ShowNoAdsPopUp();
                return;
            }

            // Only a finished ad opens the chest. A skipped or failed ad leaves it silver and
            // clickable. The normal handler is restored before GetReward, and adRewards is cleared
            // after it is used.
            AdController.Video.Show(result =>
            {
                if (result == ShowResult.Finished)
                {
                    chest.ChestClicked -= OnAdChestClicked;
                    chest.ChestClicked += OnChestClicked;
                    GetReward(chest, adRewards);
                    adRewards = null;
                }
            }, "adChest");
        }

        /// <summary>
        /// Shared by key and ad chests. It blocks further clicks and decrements activeChests. It
        /// then opens the chest with the given set and spawns the reward window in the modal layer,
        /// animated from the chest's position and zero scale. Finally it shows the Next button as
        /// "Claim" and fades the room out.
        /// </summary>
        void GetReward(ChestView chest, List<Reward> reward)
        {
            menuFlowController.MenuStateMachine.OnChestClicked();
            isGettingReward = true;
            activeChests--;
            chest.Init(reward);
            chest.Open();

            rewardWindow = UIBuilder.CreateWindow(rewardsPrefab, "ModalWindows");

            // Uses chest.Rewards, which is filled by the chest.Init call above.
            rewardWindow.Init(chest.Rewards);
            rewardWindow.ImageClicked += RewardWindowOnImageClicked;
            chestPosition = chest.transform.position;
            rewardWindow.transform.DOMove(chest.transform.position, FadeDuration).From();
            rewardWindow.transform.DOScale(Vector3.zero, FadeDuration).From();
            menuFlowController.ShowNextButton();
            menuFlowController.UpdateNextButton("Claim");

            // The chest is deactivated only after the fade-out completes.
            DOTween.To(() => canvasGroup.alpha, value => canvasGroup.alpha = value, 0, FadeDuration).OnComplete(
              chest.Deactivate);

            if (forceTransition)
            {
                forceTransition = false;
                Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.ShowBackButton();
            }
        }

        private void OnChestClicked(ChestView chest)
        {
            // Checked before isGettingReward, so with no keys a chest shakes even while a reward
            // is shown.
            if (Profile.Inventory.Keys == 0)
            {
                chest.Shake();
                return;
            }

            if (isGettingReward)
            {
                return;
            }

            OnChestOpened?.Invoke();
            // Takes the front set and drops it, then spends one key.
            GetReward(chest, rewards[0]);
            rewards.RemoveAt(0);

            Profile.Inventory.RemoveKey(Analytics.CurrencyItemType.Chest);
        }

        private void RewardWindowOnImageClicked()
        {
            // Unsubscribes before closing so that a later image click cannot close the window
            // again.
            rewardWindow.ImageClicked -= RewardWindowOnImageClicked;
            CloseRewardWindow();
        }

        public override void OnBackAction()
        {
            // With a reward open, the HUD stays blocked until the close fade ends. Otherwise back
            // only turns the key toggle off.
            if (rewardWindow != null)
            {
                menuFlowController.MenuStateMachine.BlockHud();

                CloseRewardWindow(() =>
                    Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.UnblockHud());
            }
            else
            {
                keyToggle.isOn = false;
            }
        }

        protected override void InternalNextAction()
        {
            OnNextClickedActionPerformed = false;
            if (rewardWindow != null)
            {
                menuFlowController.MenuStateMachine.BlockHud();

                CloseRewardWindow(() =>
                    Utils.GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.UnblockHud());
            }
        }

        /// <summary>
        /// Only turns the key toggle on when keys run out; turning it off happens elsewhere.
        /// </summary>
        public void CheckKeys()
        {
            if (Profile.Inventory.Keys == 0)
            {
                keyToggle.isOn = true;
            }
        }

        public void OnClaimPressed()
        {
            Debug.Log("chest room next action");

            if (rewardWindow != null)
            {
                CloseRewardWindow();
            }
        }

        /// <summary>
        /// Needs rewardWindow to be set, because popup is used without a check. Clearing the field
        /// first sends later back and next calls to their other branch. After the delay returned by
        /// AnimateRewards, the popup shrinks back toward chestPosition, rewards are granted and the
        /// room fades in.
        /// </summary>
        public void CloseRewardWindow(Action callback = null)
        {
            var popup = rewardWindow;
            rewardWindow = null;
            var delay = popup.AnimateRewards();
            popup.transform.DOScale(Vector3.zero, FadeDuration).SetDelay(delay);
            popup.transform.DOMove(chestPosition, FadeDuration).SetDelay(delay);
            DOVirtual.DelayedCall(delay, () =>
            {
                popup.GetRewards();

                // Checked once the rewards are given, so the new round does not offer a cloth just
                // given again; it is set up while the room fades back in.
                if (activeChests == 0)
                {
                    ActivateChests();
                }
            });

            menuFlowController.HideNextButton();

            // Completes after delay plus FadeDuration. Only then are the popup closed, chest
            // clicks re-enabled and the key toggle rechecked.
            DOTween.To(() => canvasGroup.alpha, value => canvasGroup.alpha = value, 1, FadeDuration).OnComplete(() =>
            {
                popup.Close();
                isGettingReward = false;
                menuFlowController.MenuStateMachine.SetAnimationIsOverTrigger();

                CheckKeys();
                callback?.Invoke();
            }).SetDelay(delay);
        }
    }
}
