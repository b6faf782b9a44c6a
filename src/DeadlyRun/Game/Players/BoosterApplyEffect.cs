using System.Collections.Generic;
using DeadlyRun.Core.Players.Boosters;
using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.Game.Players
{
	/// <summary>
	/// Shows over the player, for a moment, the effect of the booster just applied.
	/// </summary>
	public class BoosterApplyEffect : MonoBehaviour
	{
		[SerializeField]
		private SpriteRenderer icon;

		[SerializeField]
		private List<Sprite> boosterIcons = new List<Sprite>();

		[SerializeField]
		private float showTime = 1f;

		public void Show(BoosterType boosterType)
		{
			if ((int)boosterType < boosterIcons.Count)
			{
				icon.sprite = boosterIcons[(int)boosterType];
			}
			icon.gameObject.SetActive(true);
			icon.transform.DOKill(true);
			icon.transform.DOPunchScale(Vector3.one * 0.3f, showTime, 5).OnComplete(() => icon.gameObject.SetActive(false));
		}
	}
}
