using System;
using UnityEngine.Advertisements;

namespace DeadlyRun.Tools.Ads
{
    /// <summary>
    /// Sets up Unity Ads and holds the game's two ad kinds: interstitials between screens and
    /// rewarded videos.
    /// </summary>
    public class AdController
    {
        private const string GameId = "1234567";

        public static Ads Interstitial { get; private set; }
        public static Ads Video { get; private set; }

        public AdController()
        {
            if (!Advertisement.isInitialized)
            {
                Advertisement.Initialize(GameId);
            }
            Interstitial = new InterstitialAds();
            Video = new VideoAds();
        }
    }

    /// <summary>
    /// One ad placement; a disabled placement shows nothing.
    /// </summary>
    public abstract class Ads
    {
        protected bool disabled;

        protected abstract string PlacementId { get; }

        public bool IsAvailable => Advertisement.IsReady(PlacementId);

        public void Show(Action<ShowResult> callback, string place)
        {
            if (disabled)
            {
                return;
            }
            Log(place);
            Advertisement.Show(PlacementId, new ShowOptions { resultCallback = callback });
        }

        public void Disable()
        {
            disabled = true;
        }

        protected abstract void Log(string place);
    }

    public class InterstitialAds : Ads
    {
        protected override string PlacementId => "video";

        /// <summary>
        /// Interstitials are off for the whole session when disabled is true (a new player or a
        /// paying one).
        /// </summary>
        public void Init(bool disabled)
        {
            this.disabled = disabled;
        }

        protected override void Log(string place)
        {
            Analytics.An.ShowInterstitialAd(place);
        }
    }

    public class VideoAds : Ads
    {
        protected override string PlacementId => "rewardedVideo";

        protected override void Log(string place)
        {
            Analytics.An.ShowVideoAd(place);
        }
    }
}
