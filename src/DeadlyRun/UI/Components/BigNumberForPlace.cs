namespace DeadlyRun.UI.Components
{
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// The big place number on the race HUD.
	/// </summary>
	public class BigNumberForPlace : MonoBehaviour
	{
		[SerializeField]
		private Text number;

		[SerializeField]
		private AudioSource sound;

		/// <summary>
		/// animate pops the number, playSound plays the change sound.
		/// </summary>
		public void SetNumber(int place, bool animate, bool playSound)
		{
			number.text = place.ToString();
			if (animate)
			{
				transform.DOComplete();
				transform.DOPunchScale(Vector3.one * 0.3f, 0.3f);
			}
			if (playSound)
			{
				sound.Play();
			}
		}
	}
}
