/*
 * Adds game-specific saved values to the base data system: money, ad counters, guide progress and
 * user profile fields are read and written through Record keys. Ad counters are loaded in Prepare
 * and cached in fields, while the other values go straight to Record on each access. ShowInterAd
 * decides whether an interstitial may appear, based on progress and a cooldown, and OnSDKPay
 * applies purchase results by product id.
 */
using UnityEngine;
using System;
using System.Collections;
using Framework.AlsaTia;


namespace Framework
{
    public class DataSystem : BaseDataSystem
    {
        /// <summary>
        /// Amount added to the saved money balance when the "money" product is paid for in
        /// OnSDKPay.
        /// </summary>
        public int moneyBuy = 1000000;

        #region Money

        public static int Money
        {
            get
            {
                return Record.Get("money", 0);
            }
            set
            {
                Record.Set("money", value);
            }
        }

        #endregion

        #region ADS

        public int maxAdsScore = 10000;

        int interAdsTimes = 0;
        int videoAdsTimes = 0;

        public int GetAdsTimes(AdsType type)
        {
            if (type == AdsType.Inter)
            {
                return interAdsTimes;
            }
            return videoAdsTimes;
        }

        /// <summary>
        /// Any type other than Inter is treated as video; the new count is both cached and saved
        /// under the key from GetAdsSaveName.
        /// </summary>
        public void SetAdsTimes(AdsType type, int value)
        {
            if (type == AdsType.Inter)
            {
                interAdsTimes = value;
                Record.Set(GetAdsSaveName(AdsType.Inter), value);
            }
            else
            {
                videoAdsTimes = value;
                Record.Set(GetAdsSaveName(AdsType.Video), value);
            }
        }

        /// <summary>
        /// The key uses the enum's numeric value, so a type whose value is 1 is saved as
        /// ads_times1; renumbering AdsType would stop old saved counts from being read.
        /// </summary>
        public string GetAdsSaveName(AdsType type)
        {
            return "ads_times" + (int)type;
        }

        /// <summary>
        /// An interstitial is shown only when the first mode's score reaches interAdMinLevel and,
        /// while a game is active, its current score also reaches maxAdsScore. After showing,
        /// canShowInterAd is cleared and CanShowInterAd is scheduled interAdSec seconds later. If
        /// the cooldown blocks the ad, a call is scheduled only when none is already pending, so
        /// repeated calls do not stack timers.
        /// </summary>
        public override void ShowInterAd()
        {
            bool show = false;
            if (modes.Length > 0)
            {
                ModeConfig m = modes[0];
                int score = GetScore(m.name);
                if (score >= interAdMinLevel)
                {
                    show = true;
                }
            }
            if (show && GameBase.active)
            {
                show = GameBase.active.Score >= maxAdsScore;
            }
            if (show)
            {
                if (canShowInterAd)
                {
                    SDKSystem.ShowAd(AdsType.Inter);
                    canShowInterAd = false;
                    Invoke("CanShowInterAd", interAdSec);
                }
                else if (!IsInvoking("CanShowInterAd"))
                {
                    Invoke("CanShowInterAd", interAdSec);
                }
            }
        }

        #endregion

        #region Guide

        public int GuideStep
        {
            get { return Record.Get("guide", 0); }
            set { Record.Set("guide", value); }
        }

        /// <summary>
        /// Acts only when step matches the saved GuideStep, so asking for a step already passed or
        /// not yet reached does nothing; advancing is left to NextGuide.
        /// </summary>
        public void Guide(int step)
        {
            if (step == GuideStep)
            {
                switch (step)
                {
                    case 0:
                        UIContainer c = App.UI.GetContainer(UIShowLevel.Front1);
                        App.UI.Show("UIDialogUserEdit", c.gameObject);
                        break;
                    case 1:
                        App.UI.Show("UIGuide");
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Reads and writes the saved step, so guide progress survives restarts.
        /// </summary>
        public void NextGuide()
        {
            ++GuideStep;
        }



        #endregion

        #region User

        public string UserName
        {
            get
            {
                return Record.Get("name", string.Empty);
            }
            set
            {
                Record.Set("name", value);
            }
        }

        public int UserSex
        {
            get
            {
                return Record.Get("sex", 0);
            }
            set
            {
                Record.Set("sex", value);
            }
        }

        public string UserIcon
        {
            get
            {
                return Record.Get("icon", string.Empty);
            }
            set
            {
                Record.Set("icon", value);
            }
        }



        #endregion

        #region override

        /// <summary>
        /// Ad counters default to 3 when nothing has been saved yet.
        /// </summary>
        public override IEnumerator Prepare()
        {

            interAdsTimes = Record.Get(GetAdsSaveName(AdsType.Inter), 3);
            videoAdsTimes = Record.Get(GetAdsSaveName(AdsType.Video), 3);
            return base.Prepare();
        }

        /// <summary>
        /// p[0] is the purchased product id. The money product adds moneyBuy to the same key the
        /// Money property uses and emits pay_money with the new total. Every other id shows a
        /// generic tip, and noads also turns ads off through SDKSystem.NoAds.
        /// </summary>
        protected override void OnSDKPay(params object[] p)
        {
            string id = (string)p[0];
            print("on pay:" + id);

            if (id == "money")
            {
                int money = Record.Get("money", 0);
                money += moneyBuy;
                Record.Set("money", money); 
                string s = G.F(14, G.S(2090));
                UITip.ShowTip(s);
                Common.EmitEvent("pay_money", money);
            }            

            else
            {
                if (id == "noads")
                {
                    SDKSystem.NoAds = true;
                }
                UITip.ShowTip(string.Format(Common.String(14), id));
            }
        }
        #endregion

    }
}
