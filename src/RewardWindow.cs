/*
 * Window that lists rewards and plays their animations before the menu moves on. Init spawns one
 * RewardItem per reward, each popping in with a tween. AnimateRewards staggers the item animations
 * and returns how long to wait. InternalNextAction blocks the HUD, waits that long and then fires
 * the menu's animation-over trigger.
 */
using System;
using System.Collections.Generic;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;
using DeadlyRun.Tools;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

public class RewardWindow : DeadlyRun.UI.Window
{
    [EditorAssigned]
    [SerializeField] private Transform rewardsParent;

    [EditorAssigned]
    [SerializeField] protected RewardItem rewardPrefab;

    /// <summary>
    /// Starts with an empty handler, so OnImageClicked can invoke the event even when nothing has
    /// subscribed.
    /// </summary>
    public event Action ImageClicked = () => { };

    private List<Reward> rewards;
    private readonly List<RewardItem> rewardItems = new List<RewardItem>();

    public virtual void Init(List<Reward> rewards)
    {
        MenuFlowController.Instance.UpdateNextButton("Claim");

        Debug.LogFormat("Init chest with: {0}", rewards.AsString());

        // A null list counts as no rewards, so no items are spawned.
        if (rewards == null)
        {
            rewards = new List<Reward>();
        }

        this.rewards = rewards;

        foreach (Reward reward in rewards)
        {
            RewardItem current = Instantiate(rewardPrefab);
            current.transform.SetParent(rewardsParent);
            current.transform.localScale = Vector3.one;
            rewardItems.Add(current);

            Vector3 pos = current.transform.localPosition;
            // Rebuilding the vector keeps x and y and sets z to 0.
            current.transform.localPosition = new Vector3(pos.x, pos.y);
            current.Init(reward, false);
            // Each item grows from zero scale after a random delay of between 0 and about 0.33 s.
            current.transform.DOScale(Vector3.zero, 0.5f).From().SetDelay(UnityEngine.Random.value/3.0f).SetEase(Ease.OutBack);
        }
    }

    [UsedImplicitly]
    public void OnImageClicked()
    {
        ImageClicked ();
    }

    public void GetRewards()
    {
        // Works only after Init, because that is where rewards is assigned.
        rewards.ForEach(reward => reward.Get());
    }

    public float AnimateRewards()
    {
        float lastDuration = 0;
        float delay = 0;

        foreach (RewardItem rewardItem in rewardItems)
        {
            // The delay grows by 0.15 s per item (0.15, 0.30 and 0.45 for three items); the result
            // is the largest value Animate returns, or 0 when there are no items.
            lastDuration = Mathf.Max (rewardItem.Animate (delay += 0.15f), lastDuration);
        }

        return lastDuration;
    }


    protected override void InternalNextAction()
    {
        MenuFlowController.Instance.MenuStateMachine.BlockHud();
        // The HUD stays blocked until the window closes.
        Closed += () => MenuFlowController.Instance.MenuStateMachine.UnblockHud();

        DOVirtual.DelayedCall(AnimateRewards(), () => { MenuFlowController.Instance.MenuStateMachine.SetAnimationIsOverTrigger(); });        
    }

    public override void UpdateNextButton(NextButton nextButton)
    {
        nextButton.UpdateText("Claim");
    }
}
