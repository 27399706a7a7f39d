// Stand-in for the Admob ad SDK (namespace admob): ads that load, show and close, with no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace admob
{
    public delegate void AdmobEventHandler(string adtype, string eventName, string paramString);

    public class Admob
    {
        public const string Banner = "banner", Interstitial = "interstitial", RewardedVideo = "rewardedVideo";
        static Admob instance;
        readonly HashSet<string> ready = new HashSet<string>();

        public event AdmobEventHandler adEventHandler;

        public static Admob Instance()
        {
            if (instance == null)
                instance = new Admob();
            return instance;
        }

        public void loadAd(string adtype)
        {
            NextFrame.Run(() =>
            {
                ready.Add(adtype);
                Emit(adtype, "onAdLoaded", "");
            });
        }

        public bool isAdReady(string adtype)
        {
            return ready.Contains(adtype);
        }

        /// <summary>
        /// A banner stays shown; an interstitial closes on the next frame, a rewarded video
        /// rewards first.
        /// </summary>
        public void showAd(string adtype)
        {
            if (adtype == Banner)
                return;
            ready.Remove(adtype);
            NextFrame.Run(() =>
            {
                if (adtype == RewardedVideo)
                    Emit(adtype, "onRewarded", "1");
                Emit(adtype, "onAdClosed", "");
            });
        }

        public void hideAd(string adtype)
        {
        }

        /// <summary>For tests: the user clicks the ad of that type (reported on the next frame).</summary>
        public static void ClickForTest(string adtype)
        {
            NextFrame.Run(() => Instance().Emit(adtype, "onAdClicked", ""));
        }

        void Emit(string adtype, string eventName, string paramString)
        {
            if (adEventHandler != null)
                adEventHandler(adtype, eventName, paramString);
        }
    }

    /// <summary>Runs the SDK's callbacks on the next frame, as an SDK answers later.</summary>
    internal static class NextFrame
    {
        static readonly List<Action> pending = new List<Action>();

        static NextFrame()
        {
            Engine.Updating += () =>
            {
                var run = pending.ToArray();
                pending.Clear();
                foreach (var a in run)
                    a();
            };
        }

        internal static void Run(Action a)
        {
            pending.Add(a);
        }
    }
}
