// Stand-in for the Chartboost ad SDK (ChartboostSDK.Chartboost): ads that cache, show and close, with no network.
using System;
using System.Collections.Generic;
using admob;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        static readonly HashSet<string> interstitials = new HashSet<string>();
        static readonly HashSet<string> videos = new HashSet<string>();

        public static event Action<string> didCacheInterstitial, didCloseInterstitial, didClickInterstitial;
        public static event Action<string> didCacheRewardedVideo, didCloseRewardedVideo, didClickRewardedVideo;
        public static event Action<string, int> didCompleteRewardedVideo;

        public static void cacheInterstitial(string location)
        {
            NextFrame.Run(() =>
            {
                interstitials.Add(location);
                Emit(didCacheInterstitial, location);
            });
        }

        public static bool hasInterstitial(string location)
        {
            return interstitials.Contains(location);
        }

        /// <summary>
        /// Chartboost shows the interstitial on screen until the user closes it, but this stub
        /// shows nothing and reports the close on the next frame, so didClickInterstitial is never
        /// raised.
        /// </summary>
        public static void showInterstitial(string location)
        {
            interstitials.Remove(location);
            NextFrame.Run(() => Emit(didCloseInterstitial, location));
        }

        public static void cacheRewardedVideo(string location)
        {
            NextFrame.Run(() =>
            {
                videos.Add(location);
                Emit(didCacheRewardedVideo, location);
            });
        }

        public static bool hasRewardedVideo(string location)
        {
            return videos.Contains(location);
        }

        public static void showRewardedVideo(string location)
        {
            videos.Remove(location);
            NextFrame.Run(() =>
            {
                if (didCompleteRewardedVideo != null)
                    didCompleteRewardedVideo(location, 1);
                Emit(didCloseRewardedVideo, location);
            });
        }

        static void Emit(Action<string> e, string location)
        {
            if (e != null)
                e(location);
        }
    }
}
