/*
 * Plays the landing clip on the runner's audio source, setting that clip first.
 */
using UnityEngine;

namespace DeadlyRun.Game.Players
{
	/// <summary>
	/// The runner's sound effects.
	/// </summary>
	public class PlayerSounds : MonoBehaviour
	{
		[SerializeField]
		private AudioSource source;

		[SerializeField]
		private AudioClip land;

		public void PlayLand()
		{
			source.clip = land;
			source.Play();
		}
	}
}
