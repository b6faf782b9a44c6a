/*
 * Slides a HUD panel with DOTween: Show activates it and moves it 500 local units down over 0.7 s,
 * while Hide moves it 500 up and then deactivates it.
 */
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.Game.UI
{
	public class Hud : MonoBehaviour
	{
		[SerializeField] private HudType hudType;
		public HudType HudType => hudType;

		public virtual void Hide(bool rightNow = false)
		{
			// Any running slide is first forced to its end, so the relative 500-unit moves never
			// start from a half-way position and drift.
			transform.DOKill(true);
			
			if (rightNow)
			{
				transform.DOLocalMoveY(500, 0).OnComplete(() => gameObject.SetActive(false)).SetRelative();
			}
			else
			{
				transform.DOLocalMoveY(500, 0.7f).SetRelative().SetEase(Ease.OutCubic).OnComplete(() => gameObject.SetActive(false));
			}
		}

		public void Show()
		{
			transform.DOKill(true);
			
			gameObject.SetActive(true);
			transform.DOLocalMoveY(-500, 0.7f).SetRelative().SetEase(Ease.OutCubic);
		}
	}
}
