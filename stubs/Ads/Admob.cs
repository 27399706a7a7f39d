// Stand-in for the Admob ad SDK (namespace admob): ads that load, show and close, with no network; a shown
// interstitial waits on screen for the player.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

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
        /// A banner stays shown; a rewarded video rewards and closes on the next frame. An
        /// interstitial stays on screen as the object "ad" until the player clicks it (clicked, then
        /// closed) or its "close" (closed).
        /// </summary>
        public void showAd(string adtype)
        {
            if (adtype == Banner)
                return;
            ready.Remove(adtype);
            if (adtype == Interstitial)
            {
                var ad = new GameObject("ad");
                ad.AddComponent<Button>().onClick.AddListener(() => Close(ad, true));
                var close = new GameObject("close");
                close.transform.SetParent(ad.transform);
                close.AddComponent<Button>().onClick.AddListener(() => Close(ad, false));
                return;
            }
            NextFrame.Run(() =>
            {
                Emit(adtype, "onRewarded", "1");
                Emit(adtype, "onAdClosed", "");
            });
        }

        public void hideAd(string adtype)
        {
        }

        void Close(GameObject ad, bool clicked)
        {
            UnityEngine.Object.Destroy(ad);
            if (clicked)
                Emit(Interstitial, "onAdClicked", "");
            Emit(Interstitial, "onAdClosed", "");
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
