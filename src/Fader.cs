/*
 * Global full-screen fader. FadeOut covers the screen by raising the canvas group's alpha to 1
 * over 0.4 s, animates "Loading" dots and fades the audio mixer. FadeIn uncovers it over 0.8 s,
 * deactivates the fader and fades the audio back in. The splash image is toggled separately.
 */
using System;
using System.Collections;
using DeadlyRun.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class Fader : GameGlobalMonoBehaviour<Fader>
{
	[SerializeField, EditorAssigned] private CanvasGroup cg;
	
	[SerializeField, EditorAssigned] private Image splash;

	[SerializeField, EditorAssigned] private Text loadingText;
	
	public static void FadeOut()
	{
		FadeOut(() => { });
	}

	public static void RemoveSplash()
	{
		Instance.splash.gameObject.SetActive(false);
	}
	
	public static void ActivateSplash()
	{
		Instance.splash.gameObject.SetActive(true);
	}

	public static void FadeOut(Action onComplete)
	{
		// An already nearly opaque fader (alpha above 0.95) runs the callback at once and starts
		// no tween, coroutine or audio fade.
		if (Instance.cg.alpha > 0.95)
		{
			onComplete();
			return;
		}

		// Activation must come before StartCoroutine, because Unity can't start a coroutine on an
		// inactive object.
		Instance.gameObject.SetActive(true);
		
		Instance.StartCoroutine(Instance.LoadingSequence());
		
		Instance.cg.alpha = 0;
		var duration = 0.4f;
		DOTween.To(() => Instance.cg.alpha, value => Instance.cg.alpha = value, 1f, duration)
			.OnComplete(() => onComplete());
		
		GameGlobalMonoBehaviour<MixerSettings>.Instance.FadeOut(1);
	}

	private IEnumerator LoadingSequence()
	{
		// Text cycles "Loading", "Loading.", "Loading..", "Loading..." every 0.1 s. It runs until
		// the fader's object is deactivated, which stops its coroutines.
		var loading = L10n.Localize("Loading");
		
		while (true)
		{
			loadingText.text = loading;
			yield return new WaitForSeconds(0.1f);
			
			loadingText.text = $"{loading}.";
			yield return new WaitForSeconds(0.1f);
			
			loadingText.text = $"{loading}..";
			yield return new WaitForSeconds(0.1f);
			
			loadingText.text = $"{loading}...";
			yield return new WaitForSeconds(0.1f);
		}
	}

	public static void FadeIn()
	{
		FadeIn(() => { });
	}

	public static void FadeIn(Action onComplete)
	{
		// Always starts fully opaque, even if a FadeOut tween is still running.
		Instance.cg.alpha = 1;
		var duration = 0.8f;
		DOTween.To(() => Instance.cg.alpha, value => Instance.cg.alpha = value, 0f, duration)
			.OnComplete(() =>
			{
				Instance.StopCoroutine(Instance.LoadingSequence());
				Instance.gameObject.SetActive(false);
				onComplete?.Invoke();
			});
		GameGlobalMonoBehaviour<MixerSettings>.Instance.FadeIn(2);
	}
}
