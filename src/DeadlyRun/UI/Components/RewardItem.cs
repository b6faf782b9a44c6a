/*
 * Displays one reward and plays its reveal. Init must run first: it stores the reward, sets up the
 * amount plate or bottom label, picks the premium or simple background, and reparents the reward's
 * view under viewParent. Animate then reads the stored reward's type. Some types fly the view to a
 * scene object tagged with that type's name, some scale and fade it in place, and some open a
 * popup that takes over the animation. It returns a float: for the tween paths this is the delay
 * plus the tween length, and for popups it is 1 or the popup's own result.
 */
namespace DeadlyRun.UI.Components
{
	using System;
	using DeadlyRun.Controllers;
	using DeadlyRun.Game.Players.Rewards;
	using DeadlyRun.Tools;
	using DeadlyRun.UI.States;
	using DG.Tweening;
	using JetBrains.Annotations;
	using UnityEngine;
	using UnityEngine.UI;
	
	public class RewardItem : MonoBehaviour
	{
		[SerializeField]
		[EditorAssigned]
		GameObject viewParent;
		
		[SerializeField]
		[EditorAssigned]
		GameObject plate;

		[SerializeField]
		[EditorAssigned]
		GameObject chains;
		
		[SerializeField]
		[EditorAssigned]
		private GameObject simpleBack;

		[SerializeField]
		[EditorAssigned]
		private GameObject premiumBack;

		[SerializeField]
		[EditorAssigned]
		private RewardPanel rewardPopUp;

		[SerializeField]
		[EditorAssigned]
		private WeaponUnlockPanel unlockWeaponPopUp;

		[SerializeField]
		[EditorAssigned]
		private Text amountText;
		
		[SerializeField]
		[EditorAssigned]
		private float animationDuration;

		[SerializeField]
		[EditorAssigned]
		private float scale;

		[SerializeField]
		[EditorAssigned]
		private AnimationCurve moveCurve;

		[SerializeField]
		[EditorAssigned]
		private AnimationCurve scaleCurve;

		[SerializeField]
		[EditorAssigned]
		private Text bottomLabel;

		[SerializeField]
		[EditorAssigned]
		private AnimationCurve fadeCurve;

		/// <summary>
		/// Set by Init and dereferenced by Animate, so Animate depends on Init having run.
		/// </summary>
		private Reward reward;
		
		public void Init(Reward reward, bool showBottomText)
		{
			this.reward = reward;

			if (reward.HasAmount)
			{
				plate.SetActive(true);
				amountText.text = reward.Amount.ToString();
			}

			// The label replaces the amount: the plate is hidden even if HasAmount just turned it
			// on.
			if (showBottomText)
			{
				plate.SetActive(false);
				bottomLabel.gameObject.SetActive(true);
				bottomLabel.text = reward.bottomText;
			}
			else
			{
				bottomLabel.gameObject.SetActive(false);
			}

			// Only a ClothReward can be premium and show chains; every other reward gets the
			// simple background.
			bool premiumSkin = false;
			
			if (reward is ClothReward)
			{
				premiumSkin = ((ClothReward) reward).premium;
				chains.SetActive(true);
			}

			premiumBack.SetActive(premiumSkin);
			simpleBack.SetActive(!premiumSkin);

			var icon = reward.View;
			// Passing false keeps the view's local position, rotation and scale, so it sits in
			// viewParent's layout instead of keeping its world placement.
			icon.transform.SetParent(viewParent.transform, false);
		}
		
		public float Animate(float delay)
		{
			var rewardType = reward.Type;
			
			switch (rewardType)
			{
				case RewardType.Coins:
				case RewardType.Teeth:
				case RewardType.Exp:
				case RewardType.Boosters:
				case RewardType.Key:
				{
					// The tag is the enum name, so Coins looks for an object tagged "Coins". If
					// nothing is found, the reward animates in place instead of flying.
					var goal = GameObject.FindGameObjectWithTag(rewardType.ToString());

					if (goal == null)
					{
						return InvreaseAnimation(delay);
					}
					else
					{
						return FlyToAnimation(goal, delay);
					}
				}
				case RewardType.Clothes:
				case RewardType.UnlockMode:
			     return InvreaseAnimation(delay);
				case RewardType.UnlockWeapon:
				{
					var popUp = UIBuilder.CreateWindow(unlockWeaponPopUp);

					return popUp.Init(viewParent);
				}
				case RewardType.Ticket:
				{
					var popUp = UIBuilder.CreatePopUpWithBackButton(rewardPopUp, true);

                    // Ticket and Weapon hand the animation settings to a RewardPanel popup and
                    // return a fixed 1 instead of a computed end time.
                    popUp.Init(viewParent, rewardType, animationDuration, delay, scale, moveCurve, scaleCurve, fadeCurve, reward.bottomText);
                    
					return 1;
				}
				case RewardType.Weapon:
                {
                    var popUp = UIBuilder.CreatePopUpWithBackButton(rewardPopUp, true);

                    popUp.Init(viewParent, rewardType, animationDuration, delay, scale, moveCurve, scaleCurve, fadeCurve, reward.bottomText);

                    // Stores the weapon type on CustomizeWindowState so that state can focus on
                    // the rewarded weapon.
                    CustomizeWindowState.FocusToWeapon = (reward as WeaponReward).weaponType;

                    return 1;
                }
				// Any RewardType not listed above throws.
				default: throw new ArgumentOutOfRangeException();
			}
		}

		private float InvreaseAnimation(float delay)
		{
			// The chain trigger fires at the delay, and the fade and scale start 0.6 s later. With
			// delay 0.5 and animationDuration 1, the return is 0.6 + 0.5 + 0.5 = 1.6.
			DOVirtual.DelayedCall(delay, () => chains.GetComponent<Animator>().SetTrigger("ChainUnlock"));

			// Alpha is set to 0 again on completion, so the view ends fully hidden.
			viewParent.GetComponent<CanvasGroup>().DoAlpha(0, animationDuration / 2)
				.SetEase(Ease.InOutSine).SetDelay(0.6f + delay).OnComplete(() => viewParent.GetComponent<CanvasGroup>().alpha = 0);

			viewParent.transform.DOScale(new Vector3(scale, scale), animationDuration / 2).
				SetEase(Ease.OutSine).SetDelay(0.6f + delay);
		
			return 0.6f + delay + animationDuration / 2;
		}

		private float FlyToAnimation(GameObject goal, float delay)
		{
			if (goal == null)
			{
				Debug.Log("no goal for reward!");
				return 0;
			}

			var p = goal.transform.position;

			// Move, scale and fade share the same delay and full duration, each with its own
			// curve.
			viewParent.transform.DOMove(p, animationDuration)
				.SetDelay(delay)
				.SetEase(moveCurve);

			viewParent.transform.DOScale(new Vector3(scale, scale), animationDuration)
				.SetDelay(delay)
				.SetEase(scaleCurve);

			viewParent.GetComponent<CanvasGroup>()
				.DoAlpha(0, animationDuration)
				.SetEase(fadeCurve)
				.SetDelay(delay);

			// The view is deactivated 0.1 s after the tweens end. With duration 0.8 and delay 0.2,
			// the method returns 1.0 and deactivation happens at 1.1.
			DOVirtual.DelayedCall(animationDuration + delay + 0.1f, () => viewParent.gameObject.SetActive(false));
			
			return animationDuration + delay;
		}
	}
}
