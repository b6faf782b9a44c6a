/*
 * Plays the chest reveal for a weapon unlock and cleans up after itself. Init fades and scales the
 * chest in, then after chestScaleDuration moves the given view into the holder, doubles its size
 * and centers it with a small hop. At twice that duration the chest shrinks and flies to the key
 * icon. A final call restores the next button, unblocks the HUD and destroys the panel.
 */
using DeadlyRun.Game.Players.Rewards;
using DeadlyRun.PlayFabIntegration;
using DeadlyRun.Tools;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.UI.Windows.Abstract.Menu;
using DeadlyRun.Utils;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.UI
{
	public class WeaponUnlockPanel : Window
	{
		[SerializeField] private float chestScaleDuration = 1;
		[SerializeField] private Transform chest;
		[SerializeField] private Transform holder;
		[SerializeField] private Ease chestScaleEase;
		
		[SerializeField] private float chestFlyDuration = 1;
		[SerializeField] private Ease chestFlyEase;

		private bool isNextButton;

		/// <summary>
		/// Returns the total run time: the fly starts at 2x the scale duration and the panel goes 0.1
		/// s after it, e.g. 2 + 1 + 0.1 = 3.1 seconds with default durations.
		/// </summary>
		public float Init(GameObject viewParent)
		{
			var group = chest.GetComponent<CanvasGroup>();
			
			group.alpha = 0;
			group.DoAlpha(1, chestScaleDuration)
				.SetEase(chestScaleEase);

			chest.localScale = new Vector3(0, 0, 0);
			chest.DOScale(Vector3.one, chestScaleDuration)
				.SetEase(chestScaleEase);
			
			DOVirtual.DelayedCall(chestScaleDuration, () =>
			{
				viewParent.transform.SetParent(holder);

				viewParent.transform.DOScale(new Vector3(2,2,1), chestScaleDuration);
				viewParent.transform.DOLocalMoveX(0, chestScaleDuration);
				// Rises to the absolute value of the current local y, then drops to 0, each over
				// half the duration, e.g. y -40 goes to 40 and back to 0.
				viewParent.transform.DOLocalMoveY(
						Mathf.Abs(viewParent.transform.localPosition.y), 
						chestScaleDuration/2)
					.SetEase(Ease.Linear)
					.OnComplete(() =>
					{
						viewParent.transform.DOLocalMoveY(0, chestScaleDuration/2)
							.SetEase(Ease.Linear);
					});
			}).SetUpdate(true);

			// The returned flag decides whether the closing call shows the next button again.
			isNextButton = GameGlobalMonoBehaviour<MenuFlowController>
				.Instance.HideNextButton();
			
			GameGlobalMonoBehaviour<MenuFlowController>
				.Instance.MenuStateMachine.BlockHud();
			
			DOVirtual.DelayedCall(chestScaleDuration * 2, () =>
			{
				chest.DOScale(new Vector3(0.2f, 0.2f, 1), chestFlyDuration)
					.SetEase(chestFlyEase);

				var keyIcon = GameObject.FindGameObjectWithTag(RewardType.Key.ToString());
				
				// With no key icon the chest only shrinks where it is and stays visible until the
				// panel is destroyed.
				if (keyIcon != null)
				{
					
					chest.DOMove(keyIcon.transform.position, chestFlyDuration)
						.SetEase(chestFlyEase);
					// The fade starts 0.3 s before the flight ends so the chest disappears as it
					// arrives.
					group.DoAlpha(0, 0.3f)
						.SetDelay(chestFlyDuration - 0.3f)
						.SetEase(chestFlyEase);
				}
				
				DOVirtual.DelayedCall(chestFlyDuration + 0.1f, () =>
				{
					if (isNextButton)
					{
						GameGlobalMonoBehaviour<MenuFlowController>
							.Instance.ShowNextButton();
					}
						
					GameGlobalMonoBehaviour<MenuFlowController>
						.Instance.MenuStateMachine.UnblockHud();

					Destroy(gameObject);
				}).SetUpdate(true);
			}).SetUpdate(true);

			return chestScaleDuration * 2 + chestFlyDuration + 0.1f;
		}
	}
}
