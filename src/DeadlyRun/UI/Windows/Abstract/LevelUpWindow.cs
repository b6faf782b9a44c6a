/*
 * Shows level-up rewards in two steps. Init lays out the current rewards through the base class
 * and adds animated items for the next level. The first next action grants the rewards, stores the
 * rewarded flag and, once the reward animation ends, swaps the level text and faders. The second
 * next action moves the menu state machine on and removes the fade if Init showed it.
 */
using System.Collections.Generic;
using System.Linq;
using DeadlyRun.Core.Players;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Faders;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows.Abstract
{
    public class LevelUpWindow : RewardWindow
    {
        [SerializeField]
        private Text currentLevelText;

        [SerializeField]
        private Text nextLevelText;

        [SerializeField]
        private SideFader rewardFader;

        [SerializeField]
        private SideFader nextLevelRewardFader;

        public bool showBG = false;

        public void Init(List<Reward> rewards, List<Reward> nextRewards, bool showBG)
        {
            Init(rewards);

            foreach (var reward in nextRewards)
            {
                RewardItem item = Instantiate(rewardPrefab);
                item.transform.SetParent(nextLevelRewardFader.transform);
                item.transform.localScale = Vector3.one;

                var position = item.transform.localPosition;
                // Rebuilding the position with two components sets z to 0 and keeps x and y.
                item.transform.localPosition = new Vector3(position.x, position.y);

                item.Init(reward, false);
                // From() makes each item grow from zero scale to its current scale, with a random
                // delay of up to a third of a second to stagger the items.
                item.transform.DOScale(Vector3.zero, 0.5f).From().SetDelay(Random.value / 3f).SetEase(Ease.OutBack);
            }

            this.showBG = showBG;
            if (this.showBG) GameGlobalMonoBehaviour<MenuFlowController>.Instance.ShowFade();
        }

        private bool nextLevelShowed = false;

        protected override async void InternalNextAction()
        {
            // nextLevelShowed flips on the first press, so the second press takes the else branch
            // and UpdateNextButton stops showing Claim.
            if (nextLevelShowed == false)
            {
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.BlockHud();
                nextLevelShowed = true;
                // The float that AnimateRewards returns is the delay, ignoring time scale, before
                // the HUD is unblocked and the texts and faders swap; the HUD stays blocked until
                // then.
                DOVirtual.DelayedCall(AnimateRewards(), () =>
                {
                    GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.UnblockHud();
                    GameGlobalMonoBehaviour<MenuFlowController>.Instance.RestoreNextButton();
                    currentLevelText.transform.DOScale(new Vector3(1f,0f,1f), 0.1f);
                    nextLevelText.transform.localScale = new Vector3(1f, 0f, 1f);
                    nextLevelText.gameObject.SetActive(true);
                    nextLevelText.transform.DOScale(new Vector3(1f,1f,1f), 0.1f).SetDelay(0.1f);
                    rewardFader.FadeOut();
                    nextLevelRewardFader.gameObject.SetActive(true);
                    nextLevelRewardFader.FadeIn();
                    OnNextClickedActionPerformed = false;
                }, true);
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.OnLevelUpRewardGot();
                // Grants the rewards for the profile's current level locally before awaiting the
                // stored rewarded flag.
                RewardHelper.CreateRewardsForGettingTo(Profile.Level.Level).ToList().ForEach(reward => reward.Get());
                await Profile.Level.SetRewardedForLevelUp(true);
            }
            else
            {
                GameGlobalMonoBehaviour<MenuFlowController>.Instance.MenuStateMachine.SetAnimationIsOverTrigger();
                if (showBG )
                {
                    GameGlobalMonoBehaviour<MenuFlowController>.Instance.RemoveFade();
                }
            }
        }

        public override void UpdateNextButton(NextButton nextButton)
        {
            if (nextLevelShowed)
            {
                nextButton.Restore();
            }
            else
            {
                nextButton.UpdateText("Claim");
            }
        }
    }
}
