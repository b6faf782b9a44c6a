/*
 * Coroutine helpers for MonoBehaviour: StartCoroutine<T> runs a routine through a Coroutine<T>
 * wrapper, and OverTime animates a value.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviorExt
{
	public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour obj, IEnumerator coroutine)
	{
		var wrappedCoroutine = new Coroutine<T>();
		wrappedCoroutine.coroutine = obj.StartCoroutine(wrappedCoroutine.InternalRoutine(coroutine));
		return wrappedCoroutine;
	}

	public static IEnumerator OverTime(this MonoBehaviour obj, float time, Func<float, float> f, Action<float> action)
	{
		float startTime = Time.time;

		while (Time.time - startTime < time)
		{
			// f gets normalized progress: with time 2, after 0.5 s it receives 0.25.
			var fx = f((Time.time - startTime) / time);
			action(fx);
			yield return null;
		}

		// The final call passes exactly 1, so the end value is always applied. With time at or
		// below 0, this is the only call.
		action(f(1));
	}
}
