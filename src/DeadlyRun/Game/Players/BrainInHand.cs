using DG.Tweening;
using UnityEngine;

namespace DeadlyRun.Game.Players
{
	/// <summary>
	/// The brain the zombie holds while it plays the eat animation: shown for a moment, then hidden.
	/// </summary>
	public class BrainInHand : MonoBehaviour
	{
		[SerializeField]
		private GameObject brain;

		[SerializeField]
		private float showTime = 0.5f;

		public void Eat()
		{
			brain.SetActive(true);
			DOVirtual.DelayedCall(showTime, () =>
			{
				if (brain)
				{
					brain.SetActive(false);
				}
			});
		}
	}
}
