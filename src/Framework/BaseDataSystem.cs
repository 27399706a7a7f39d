/*
 * A data system that, between Init and Remove, listens for the SDK rank-report and pay events. It
 * keeps each mode's score in Record under "score_" plus the mode name and reports changed scores
 * to SDKSystem. It also limits interstitial ads to one per interAdSec seconds once the first
 * mode's score is high enough.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework;
using RDG;

namespace Framework{
public class BaseDataSystem : SystemBase
{
	protected override void Init(){
		base.Init ();

		Common.OnEvent ("sdk_rank_report", OnSDKRankReport);
		Common.OnEvent ("sdk_pay", OnSDKPay);
	}

	protected override void Remove(){
		base.Remove ();

		Common.OffEvent ("sdk_rank_report", OnSDKRankReport);
		Common.OffEvent ("sdk_pay", OnSDKPay);
	}

	[Serializable]
	public class ModeConfig{
		public string name;
		public string rank;
	}
	public ModeConfig[] modes;

	/// <summary>
	/// Seconds after an ad is shown before the next one is allowed.
	/// </summary>
	public float interAdSec = 60;
	public int interAdMinLevel = 7;

	protected bool canShowInterAd = true;

	public virtual void ShowInterAd(){
		bool can = false;
		// An ad is shown only once the first mode's score reaches the minimum level.
		if(modes.Length>0){
			ModeConfig mode = modes[0];
			int s = GetScore(mode.name);
			if(s >= interAdMinLevel){
				can = true;
			}
		}

		if(can){
			// After an ad is shown, CanShowInterAd re-allows one after interAdSec. A blocked call
			// only starts that timer if none is pending. With 60, calls at 0 s and 30 s give one
			// ad, and the next may show from 60 s.
			if(canShowInterAd){
				SDKSystem.ShowAd(AdsType.Inter, true);
				canShowInterAd = false;
				this.Invoke("CanShowInterAd", interAdSec);
			}else if(!IsInvoking("CanShowInterAd")){
				this.Invoke("CanShowInterAd", interAdSec);
			}
		}
	}

	protected virtual void OnSDKRankReport(object p){
		print ("on rank report");

		for (int i = 0; i < modes.Length; i++){
			ModeConfig mode = modes[i];
			int s = GetScore(mode.name);
			// Holds the last reported score, so zero or unchanged scores are not sent again.
			string key = "last_score" + mode.name;
			if (s > 0 && s != Record.Get (key, 0)){
				// 上报成绩
				Record.Set (key, s);
				SDKSystem.ReportScore (s, mode.rank);
			}
		}
	}

	protected virtual void OnSDKPay(object[] p){
		// p[0] must be the product id string; the id "noads" also turns ads off.
		string id = (string)p[0];

		print("on pay:" + id);
		// 关闭广告
		if(id == "noads"){
			SDKSystem.NoAds = true;
		}

		// 飘字
		UITip.ShowTip(string.Format(Common.String(14), id), UIShowLevel.Framework);
	}

	private void CanShowInterAd(){
		canShowInterAd = true;
	}

	// 成绩
    public static int GetScore(string mode = "0"){
        return Record.Get("score_" + mode, 0);
	}
    public static void SetScore(int score, string mode = "0"){
        Record.Set("score_" + mode, score);
    }
}
}	// Framework
