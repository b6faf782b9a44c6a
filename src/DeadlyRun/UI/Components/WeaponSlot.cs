/*
 * Shows one weapon slot with a lock image, an ad-unlock blocker and a ball that carries the weapon
 * icon. Show drops the ball in from 300 units above with a bounce, taking a random 0.8 to 1.2s
 * after the given delay. Reset moves the ball 200 units down over 0.2s, then puts it back where it
 * was and hides it, so the next Show starts from the same resting spot.
 */
namespace DeadlyRun.UI.Components
{
	using JetBrains.Annotations;
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;
	using Utils;

	public class WeaponSlot : MonoBehaviour
	{
		[SerializeField, EditorAssigned]
		private Image lockImage;

		[SerializeField, EditorAssigned]
		private Image ball;

		[SerializeField, EditorAssigned]
		private Image icon;

		[EditorAssigned, SerializeField]
		private WeaponBlocker unlockBlock;

		public void Unlock()
		{
			lockImage.gameObject.SetActive(false);
		}

		public void ActivateAd()
		{
			unlockBlock.gameObject.SetActive(true);
		}

		public void AnimateAdBlock()
		{
			unlockBlock.Remove();
		}

		public void Show(Sprite weapon, float delay)
		{
			var speed = Random.Range(0.8f, 1.2f);
			
			// Completing any unfinished move first makes the position read below the resting one.
			// Otherwise the offsets would pile up.
			ball.transform.DOComplete(false);
			ball.gameObject.SetActive(true);
			ball.transform.DOLocalMoveY(ball.transform.localPosition.y + 300, speed).From().SetEase(Ease.OutBounce).SetDelay(delay);
			icon.sprite = weapon;
		}

		public void Reset()
		{
			const int delta = 200;
			ball.transform.DOComplete(false);
			ball.transform.DOLocalMoveY(ball.transform.localPosition.y - delta,
					0.2f)
				.OnComplete(() =>
				{
					var position = ball.transform.localPosition;
					// Moves the ball back up by the same amount it dropped, so its resting
					// position stays unchanged while it is hidden.
					ball.transform.localPosition = new Vector3(position.x, position.y + delta);
					ball.gameObject.SetActive(false);
				});
		}
	}
}
