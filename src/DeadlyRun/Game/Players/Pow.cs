using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.Game.Players
{
	/// <summary>
	/// The "pow" burst shown over a player knocked down by an obstacle.
	/// </summary>
	public class Pow : MonoBehaviour
	{
		[SerializeField]
		private GameObject effect;

		[SerializeField]
		private float showTime = 0.6f;

		public void Action()
		{
			effect.SetActive(true);
			DOVirtual.DelayedCall(showTime, () =>
			{
				if (effect)
				{
					effect.SetActive(false);
				}
			});
		}
	}
}
