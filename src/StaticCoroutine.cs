/*
 * Coroutine wrapper that can return a value or an error. InternalRoutine steps the inner
 * enumerator itself, and it ends at the first yielded T, at an exception, or at a Cancel.
 */
using System;
using System.Collections;
using UnityEngine;

public class Coroutine<T>
{
	private T returnVal;
	private Exception e;
	private bool isCancelled = false;

	public Coroutine coroutine;

	public T Value
	{
		get
		{
			// Rethrows the stored failure. Before the routine finishes, it returns default(T).
			if (e != null)
			{
				throw e;
			}
			return returnVal;
		}

	}

	public void Cancel()
	{
		isCancelled = true;
	}

	public IEnumerator InternalRoutine(IEnumerator coroutine)
	{
		while (true)
		{
			// Cancellation is only checked between steps.
			if (isCancelled)
			{
				e = new CoroutineCancelledException();
				yield break;
			}

			try
			{
				if (!coroutine.MoveNext())
				{
					break;
				}
			}
			catch (Exception ex)
			{
				e = ex;
				break;
			}

			var current = coroutine.Current;

			if (current is Coroutine<T>)
			{
				// Yielding the nested wrapper's Unity coroutine makes Unity wait for it to finish.
				yield return (current as Coroutine<T>).coroutine;
			}
			else
			{
				if (current is T)
				{
					returnVal = (T)current;
					yield break;
				}

				yield return current;
			}
		}
	}
}

public class CoroutineCancelledException : Exception
{
	public CoroutineCancelledException() : base("Coroutine was cancelled")
	{
	}
}
