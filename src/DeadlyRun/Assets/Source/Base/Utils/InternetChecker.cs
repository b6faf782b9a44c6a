using System;
using System.Collections;
using UnityEngine;
using Utils;

namespace DeadlyRun.Assets.Source.Base.Utils
{
    /// <summary>
    /// Checks whether the network is reachable once a second: every check is reported through
    /// InternetAvailable, and a change from the previous check through
    /// AppConfig.InternetStatusChanged.
    /// </summary>
    public class InternetChecker : SingletonMonoBehaviour<InternetChecker>
    {
        [SerializeField] private float interval = 1f;

        private bool? available;

        public event Action<bool> InternetAvailable = a => { };

        private IEnumerator Start()
        {
            while (true)
            {
                // The first check waits a frame, so listeners that subscribe in their Start hear it.
                yield return null;
                Check();
                yield return new WaitForSecondsRealtime(interval);
            }
        }

        private void Check()
        {
            bool now = Application.internetReachability != NetworkReachability.NotReachable;
            bool changed = available.HasValue && available.Value != now;
            available = now;
            InternetAvailable(now);
            if (changed)
            {
                AppConfig.OnInternetStatusChanged(now);
            }
        }
    }
}
