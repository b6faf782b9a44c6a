/*
 * Shows an interstitial ad when the app regains focus after more than ten seconds unfocused,
 * unless IngameSuspend flagged that absence. The first instance persists across scenes, and later
 * ones destroy themselves.
 */
using DeadlyRun.Tools.Ads;
using JetBrains.Annotations;
using UnityEngine;

public class AdSuspendController : MonoBehaviour
{
	float pauseTime;
	static AdSuspendController instance;
	static bool ignoreSuspend;

	public static void IngameSuspend()
	{
		ignoreSuspend = true;
	}

	[UsedImplicitly]
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this);
		} else
		{
			Destroy(gameObject);
		}
	}

	[UsedImplicitly]
	void OnApplicationFocus(bool state) {
		if (! state)
			pauseTime = Time.realtimeSinceStartup;
		else {
			// Zero means focus has not been lost yet.
			if (pauseTime == 0)
				return;
			if (! ignoreSuspend && Time.realtimeSinceStartup - pauseTime > 10)
				AdController.Interstitial.Show(null, "SuspendMode");
			ignoreSuspend = false;
		}
	}
}
