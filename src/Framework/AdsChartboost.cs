/*
 * Adapts the static Chartboost plugin to IAdsSDK at the single location named in the constant.
 * Init subscribes lambdas to the plugin's callbacks, and each one forwards through Emit to
 * Common.EmitEvent with the matching AdsType and AdsEvent. Load caches an ad, Ready checks the
 * cache and Show displays it.
 */
using ChartboostSDK;

namespace Framework
{
    /// <summary>
    /// Interstitial and rewarded video ads through Chartboost, at one location; it has no banner.
    /// </summary>
    public class AdsChartboost : IAdsSDK
    {
        const string location = "Default";

        public AdsSDKType SDKType { get; set; }

        public void Init(AdsConfig c = null)
        {
            SDKType = AdsSDKType.Chartboost;
            Chartboost.didCacheInterstitial += (l) => Emit(AdsType.Inter, AdsEvent.Loaded, l);
            Chartboost.didCloseInterstitial += (l) => Emit(AdsType.Inter, AdsEvent.Closed, l);
            Chartboost.didClickInterstitial += (l) => Emit(AdsType.Inter, AdsEvent.Clicked, l);
            Chartboost.didCacheRewardedVideo += (l) => Emit(AdsType.Video, AdsEvent.Loaded, l);
            Chartboost.didCloseRewardedVideo += (l) => Emit(AdsType.Video, AdsEvent.Closed, l);
            Chartboost.didClickRewardedVideo += (l) => Emit(AdsType.Video, AdsEvent.Clicked, l);
            // For the reward callback, the reward value converted with ToString is sent as the
            // message in place of the location.
            Chartboost.didCompleteRewardedVideo += (l, reward) => Emit(AdsType.Video, AdsEvent.Rewarded, reward.ToString());
        }

        /// <summary>
        /// A Banner request does nothing here: Load and Show ignore it and Ready returns false.
        /// </summary>
        public void Load(AdsType type)
        {
            if (type == AdsType.Inter)
                Chartboost.cacheInterstitial(location);
            else if (type == AdsType.Video)
                Chartboost.cacheRewardedVideo(location);
        }

        public bool Ready(AdsType type)
        {
            if (type == AdsType.Inter)
                return Chartboost.hasInterstitial(location);
            if (type == AdsType.Video)
                return Chartboost.hasRewardedVideo(location);
            return false;
        }

        public void Show(AdsType type, bool show = true)
        {
            if (type == AdsType.Inter)
                Chartboost.showInterstitial(location);
            else if (type == AdsType.Video)
                Chartboost.showRewardedVideo(location);
        }

        void Emit(AdsType type, AdsEvent e, string msg)
        {
            Common.EmitEvent(AdsUtil.EVENT_ADS, type, e, SDKType, msg);
        }
    }
}
