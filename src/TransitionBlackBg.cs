/*
 * Full-screen black overlay for scene transitions, driven through static state that points at the
 * last instance to run Awake. Show starts a coroutine on that instance: after the delay it fades
 * to black, runs the stored action, then fades back out and disables the image. With no instance,
 * Show runs the action at once with no fade.
 */
using JetBrains.Annotations;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TransitionBlackBg : MonoBehaviour
{
	static private float time = 0.25f;
	static private float delay = 0f;
	private static Image image;
	private static TransitionBlackBg instance;
	/// <summary>
	/// Delay and action sit in static fields that the running coroutine reads, so the values from
	/// the latest Show are the ones used.
	/// </summary>
	private static Action action;

	[UsedImplicitly]
	void Awake()
	{
		image = GetComponent<Image>();
		instance = this;
	}

	public static void Show(float pDelay, Action pAction)
	{
		if (instance != null)
		{
			delay = pDelay;
			action = pAction;
			instance.StartCoroutine("DoFade");
		}
		else
		{
			pAction?.Invoke();
		}
	}

	IEnumerator DoFade()
	{
		yield return new WaitForSeconds(delay);
		image.enabled = true;

		float curtime = 0;
		image.color = new Color(0, 0, 0, 0);


		// Alpha is curtime / time: with time 0.25, alpha is 0.4 at 0.1 seconds.
		while (curtime < time)
		{
			image.color = new Color(0, 0, 0, curtime / time);
			yield return null;
			curtime += Time.deltaTime;
		}

		action?.Invoke();
		yield return null;

		image.color = new Color(0, 0, 0, 0);

		// Fades back out from the elapsed time reached above, so alpha starts near 1 and falls to
		// 0.
		while (curtime > 0)
		{
			image.color = new Color(0, 0, 0, curtime / time);
			yield return null;
			curtime -= Time.deltaTime;
		}

		Hide();
	}

	private static void Hide()
	{
		image.enabled = false;
	}
}
