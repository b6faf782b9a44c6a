/*
 * Reward window that keeps its rewards hidden behind a rewarded video ad. Init shows a shaking
 * closed chest with no reward items and a Skip button. Once the video finishes, WatchAd fills in
 * the rewards through the base window, opens the chest and changes the button to Claim. The static
 * showed flag links these steps: it sets the button text and decides whether Next animates the
 * rewards before the menu moves on.
 */
using System.Collections.Generic;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Tools.Ads;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Faders;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Advertisements;

public class RewardForAdvertisingWindow : RewardWindow
{
    [SerializeField]
    private GameObject openedChest;

    [SerializeField]
    private GameObject closedChest;

    [SerializeField]
    private GameObject plate;

    [SerializeField]
    private GameObject hintText;

    /// <summary>
    /// Static, so every instance shares this value and outside code can read it; Init resets it to
    /// false.
    /// </summary>
    public static bool showed { get; private set; }
    private List<Reward> rewards;

    public override void Init(List<Reward> rewards)
    {
        this.rewards = rewards;
        showed = false;

        // Passing null means the base spawns no reward items yet; the base also sets the button to
        // Claim, so the Skip call has to come after it.
        base.Init(null);
        MenuFlowController.Instance.UpdateNextButton("Skip");

        openedChest.SetActive(false);
        closedChest.SetActive(true);

        // The method is found by name, so renaming ShakeChest breaks this call; the first shake
        // comes after 1 s, then one every 2 s.
        InvokeRepeating("ShakeChest", 1.0f, 2.0f);
    }

    private void ShakeChest()
    {
        closedChest.transform.DOPunchRotation(new Vector3(0, 0, 10), 1.0f);
    }


    public override void UpdateNextButton(NextButton nextButton)
    {
        nextButton.UpdateText(showed ? "Claim" : "Skip");
    }


    [UsedImplicitly]
    public void WatchAd()
    {
        AdController.Video.Show(result =>
                                {
                                    if (result == ShowResult.Finished)
                                    {
                                        showed = true;

                                        plate.gameObject.SetActive(true);
                                        plate.transform.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutBounce);

                                        base.Init(rewards);
                                        MenuFlowController.Instance.UpdateNextButton("Claim");

                                        openedChest.SetActive(true);
                                        closedChest.SetActive(false);
                                        openedChest.GetComponent<RewardFader>().FadeIn();
                                        hintText.SetActive(false);
                                    }
                                }, "adKey");
    }

    protected override void InternalNextAction()
    {
        if (showed)
        {
            // Waits for the longest reward animation before moving the menu on.
            DOVirtual.DelayedCall(AnimateRewards(), () =>
            {
                MenuFlowController.Instance.MenuStateMachine.SetAnimationIsOverTrigger();
            });
        }
        else
        {
            MenuFlowController.Instance.MenuStateMachine.SetAnimationIsOverTrigger();
        }
    }
}
