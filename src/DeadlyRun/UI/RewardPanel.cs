/*
 * Presents a reward icon and flies it away on the first click. Init reparents the given view under
 * this panel, grows it to 2x while moving it onto the panel over one second, and blocks the HUD.
 * When that move ends, two coroutines wobble its rotation and scale until completed is set. Update
 * sets completed on the first mouse press, triggers the animator's Close, and sends the icon
 * toward the object tagged with the reward type's name, or fades it in place. A delayed call then
 * unblocks the HUD, closes the window and destroys it.
 */
using System.Collections;
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.Tools;
using DeadlyRun.UI.States;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DeadlyRun.UI
{
	public class RewardPanel : Window
	{
		[SerializeField] private Animator animator;
		
		[SerializeField] private float iconRotationTime;
		[SerializeField] private float iconRotationDelta;
		[SerializeField] private AnimationCurve iconRotationCurve;
		
		[SerializeField] private float iconScalingTime;
		[SerializeField] private float iconScalingDelta;
		[SerializeField] private AnimationCurve iconScalingCurve;
		
		[SerializeField] private Text topText;

		/// <summary>
		/// Set once by the first click; it ends the wobble loops and makes Update return early.
		/// </summary>
		private bool completed = false;
		private RewardType rewardType;
		
		private float animationDuration;
		private float delay;
		private float scale;
		private AnimationCurve moveCurve;
		private AnimationCurve scaleCurve;
		private AnimationCurve fadeCurve;
		
		private GameObject viewParent;

		public void Init(GameObject viewParent, RewardType rewardType, 
			float animationDuration, float delay, float scale, 
			AnimationCurve moveCurve, AnimationCurve scaleCurve,
			AnimationCurve fadeCurve, string text)
		{
			this.viewParent = viewParent;
			
			// Z stays 1 so only the on-screen size doubles; the move target is this panel's world
			// position at the moment Init runs.
			viewParent.transform.DOScale(new Vector3(2,2,1), 1);
			viewParent.transform.DOMove(transform.position, 1)
				.OnComplete(AnimateView);
			
			viewParent.transform.SetParent(transform);
			
			this.rewardType = rewardType;
			this.animationDuration = animationDuration;
			this.delay = delay;
			this.scale = scale;
			this.moveCurve = moveCurve;
			this.scaleCurve = scaleCurve;
			this.fadeCurve = fadeCurve;

			topText.text = text;

			GameGlobalMonoBehaviour<MenuFlowController>
				.Instance.MenuStateMachine.BlockHud();
		}

		private void AnimateView()
		{
			StartCoroutine(AnimateRotation());
			StartCoroutine(AnimateScale());
		}
	
		private IEnumerator AnimateRotation()
		{
			var animateState = false;
			var startRotation = viewParent.transform.eulerAngles;
			
			while (!completed)
			{
				// Swings between minus and plus delta around the start angle, starting negative,
				// e.g. delta 10 goes to -10 then +10 degrees, one swing per iconRotationTime.
				viewParent.transform
					.DORotate(startRotation + ( Vector3.forward 
					               * (iconRotationDelta * (animateState ? 1 : -1))),
						iconRotationTime)
					.SetEase(iconRotationCurve);
				
				animateState = !animateState;
				
				yield return new WaitForSeconds(iconRotationTime);
			}
		}

		private IEnumerator AnimateScale()
		{
			var animateState = false;
			var startScale = viewParent.transform.localScale;
			
			// Same alternation as the rotation, applied equally to x and y of the starting scale
			// while z is left unchanged.
			while (!completed)
			{
				viewParent.transform.DOScale(startScale + new Vector3(
				    iconScalingDelta * (animateState ? 1 : -1),
					iconScalingDelta * (animateState ? 1 : -1), 0), iconScalingTime)
					.SetEase(iconScalingCurve);
				
				animateState = !animateState;
				
				yield return new WaitForSeconds(iconScalingTime);
			}
		}

		public void Update()
		{
			if (completed)
				return;

			if (Input.GetMouseButtonDown(0))
			{
				completed = true;
				var goal = GameObject.FindGameObjectWithTag(rewardType.ToString());
				animator.SetTrigger("Close");
				
				// Without a tagged target the icon only fades and shrinks in place, using half the
				// animation time.
				if (goal == null)
				{
					viewParent.GetComponent<CanvasGroup>()
						.DoAlpha(0, animationDuration / 2)
						.SetEase(Ease.InOutSine).SetDelay(delay);
						
					viewParent.transform.DOScale(new Vector3(scale, scale),
						animationDuration / 2)
						.SetEase(Ease.OutSine).SetDelay(delay);
				}
				else
				{
					var goalPos = goal.transform.position;
					
					viewParent.transform
						.DOMove(goalPos, animationDuration)
						.SetEase(moveCurve)
						.SetDelay(delay);
						
					viewParent.transform
						.DOScale(new Vector3(scale, scale),animationDuration)
						.SetEase(scaleCurve)
						.SetDelay(delay);
						
					viewParent.GetComponent<CanvasGroup>()
						.DoAlpha(0, animationDuration)
						.SetEase(fadeCurve)
						.SetDelay(delay);
				}
				
				// Waits out the longest tween plus a 0.1 s margin, and SetUpdate(true) makes the
				// call run on unscaled time. A weapon reward opens the customize menu on the
				// weapons tab only when a target was found.
				DOVirtual.DelayedCall(animationDuration + delay + 0.1f, () =>
				{
					if (rewardType == RewardType.Weapon && goal != null)
					{
						GameGlobalMonoBehaviour<MenuFlowController>.Instance
							.MenuStateMachine
							.OnCustomizeClicked();

						CustomizeWindowState
							.StartCustomizeTab = CustomizeWindow.CustomizeTab.Weapons;
					}
					
					GameGlobalMonoBehaviour<MenuFlowController>
						.Instance.MenuStateMachine.UnblockHud();
					
					Close();
					viewParent.gameObject.SetActive(false);
					Destroy(gameObject);
				}).SetUpdate(true);
			}
		}
	}
}
