/*
 * Turns a ParticleSystem on or off.
 */
using UnityEngine;

public class ParticleSwitch : MonoBehaviour
{
	public ParticleSystem ps;

	public void Switch(bool on)
	{
		if (on)
		{
			ps.Play();
		}
		else
		{
			// Clearing removes live particles, so turning it off is immediate, not a fade.
			ps.Clear();
			ps.Stop();
		}
	}
}
