using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


namespace Framework
{

    public class SDKSystem : SystemBase, UnityEngine.Purchasing.IStoreListener
    {
        [Serializable]
        public class PayProductData
        {
            public string id;
            public UnityEngine.Purchasing.ProductType type;
        }

        public bool validatePay = false;
        public PayProductData[] products;
        UnityEngine.Purchasing.IStoreController controller;
        UnityEngine.Purchasing.IExtensionProvider extensions;
        public AdsConfig[] adsConfig;



		public bool useRank = true;

		public AdsPos bannerPos = AdsPos.Top;
        public override System.Collections.IEnumerator Prepare()
        {
            if (useRank)
            {
                InitRank();
            }

            InitAd();
            InitPay();
            return base.Prepare();
        }

		public static string UrlApp
		{
			get
			{
				return GetUrlApp();
			}
		}

		public static string PathShareImage
		{
			get
			{
				return FileUtility.persistentPath + "_share.png";
			}
		}

		public static  string GetUrlApp()
		{
			return "http://apps.example/app/detail?id=" + Application.bundleIdentifier;
		}

		public static  void ShowGame()
		{
			string url = "http://apps.example/app/home/";
			Application.OpenURL(url);
		}

		public static  void ShowComment()
		{
			string url = "http://apps.example/app/detail?id=" + Application.bundleIdentifier + "&comment=1";
			Application.OpenURL(url);
		}

		public static  void ShowShare(string text, string url = "", string image = "")
		{
			if (url.Length == 0)
			{
				url = UrlApp;
			}
			if (image.Length == 0)
			{
				image = PathShareImage;
				Common.CaptureScreenshot("_share.png");
			}
			UITip.ShowTip(11);
		}

		public static  void InitRank(Action<bool> cb = null)
		{
		}

		public static  void ShowRank()
		{
			UITip.ShowTip(11);
		}

		public static  void ReportRank()
		{
			Common.EmitEvent("sdk_rank_report");
		}

		public static  void ReportScore(int score, string board, Action<bool> cb = null)
		{
		}

		public  void InitPay()
		{
            UnityEngine.Purchasing.ConfigurationBuilder builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());
            for (int i = 0; i < products.Length; i++)
            {
                PayProductData d = products[i];
                builder.AddProduct(d.id, d.type);
            }
            UnityEngine.Purchasing.UnityPurchasing.Initialize(this, builder);
        }

		public  void Buy(int i)
		{
			UITip.ShowTip(11);
		}

		public  void Buy(string id)
		{
            controller.InitiatePurchase(id);
        }

		public void RestoreTransactions()
		{
            extensions.GetExtension<UnityEngine.Purchasing.IAppleExtensions>().RestoreTransactions((result) => {
                UITip.ShowTip(result ? 16 : 17);
            });
        }

#region IStoreListener

        public void OnInitialized(UnityEngine.Purchasing.IStoreController controller, UnityEngine.Purchasing.IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;
        }

        public void OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason error)
        {
            UITip.ShowTip(string.Format(Common.String(13), error.ToString()));
        }

        public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.PurchaseEventArgs e)
        {
            bool ok = true;
            if (validatePay)
            {
                ok = ValidateReceipt(e.purchasedProduct.receipt);
            }

            if (ok)
            {
                Common.EmitEvent("sdk_pay", e.purchasedProduct.definition.id);
            }
            return UnityEngine.Purchasing.PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(UnityEngine.Purchasing.Product i, UnityEngine.Purchasing.PurchaseFailureReason p)
        {
            UITip.ShowTip(string.Format(Common.String(15), p.ToString()));
        }

#endregion

        bool ValidateReceipt(string receipt)
        {
            bool ok = true;
            return ok;
        }


		public static bool NoAds
		{
			get
			{
				return noads;
			}
			set
			{
				SetNoAds(value);
			}
		}
		
		IAdsSDK CurInterSDK
		{
			get
			{
				return listAds[curInterSDK];			
			}
		}
		
		IAdsSDK CurVideoSDK
		{
			get
			{
				return listAds[curVideoSDK];
			}
		}
		
		static bool noads = false;
		
		static void SetNoAds(bool b)
		{
			if (b)
			{
				ShowAd(AdsType.Banner, false);
				Record.Set("noads", b ? 1 : 0);
			}
			noads = b;
		}
		
		AdsConfig GetAdsConfig(int index = -1)
		{
			if (index == -1)
			{
#if UNITY_IOS
				AdsPlatform p = AdsPlatform.IOS;
#else
				AdsPlatform p = AdsPlatform.Android;
#endif
                int n = adsConfig.Length;
                for (int i = 0; i < n; i++)
                {
                    AdsConfig d = adsConfig[i];
					if (d.platform == p)
					{
						return d;
					}
				}
			}
			if (index >= 0 && index < adsConfig.Length)
			{
				return adsConfig[index];
			}
			return null;
		}
		
		List<IAdsSDK> listAds = new List<IAdsSDK>();
		
		int interFailedTimes = 0;
		int videoFailedTimes = 0;
		int curInterSDK = 0;
		int curVideoSDK = 0;
		
		void InitAd()
		{
			int noads = Record.Get("noads", 0);
			SDKSystem.noads = noads == 1;
            AdsConfig c = GetAdsConfig();
			
			Common.OnEvent("__ads", OnAdsEvent);
			
			if (c != null)
			{
				listAds.Add(new AdsAdmob());
			}
			
			listAds.Add(new AdsChartboost());
			
			
			for (int i = 0; i < listAds.Count; i++)
			{
				listAds[i].Init(c);
			}
			
			LoadInter();
			LoadVideo();
		}
		
		void OnAdsEvent(params object[] p)
		{
			AdsType t = (AdsType)p[0];
			AdsEvent e = (AdsEvent)p[1];
			AdsSDKType sdk = (AdsSDKType)p[2];
			string msg = (string)p[3];
			
			Debug.LogFormat ("ads type = {0}, event = {1}, sdk = {2}, msg = {3}", t, e, sdk, msg);
			
			if (t == AdsType.Inter)
			{
				switch(e)
				{
				case AdsEvent.FailedToLoad:
					LoadInterNext();
					break;
				case AdsEvent.Closed:
					LoadInter();
					break;
				case AdsEvent.Clicked:
					print("ads clicked: " + t);
					Common.EmitEvent("ads_clicked", t);
					break;
				default:
					break;
				}
			}
			else if (t == AdsType.Video)
			{
				switch(e)
				{
				case AdsEvent.FailedToLoad:
					LoadVideoNext();
					break;
				case AdsEvent.Closed:
					LoadVideo();
					break;
				case AdsEvent.Clicked:
					print("ads clicked: " + t);
					Common.EmitEvent("ads_clicked", t);
					break;
				case AdsEvent.Rewarded:
					print("ads rewarded: " + msg);
					Common.EmitEvent("ads_rewarded");
					break;
				default:
					break;
				}
			}
			
		}
		
		void LoadInterNext()
		{
			++curInterSDK;
			
			if (curInterSDK < listAds.Count)
			{
				LoadInter();
			}
			else
			{
				curInterSDK = 0;
				Invoke ("LoadInter", 10);
			}
		}
		
		void LoadVideoNext()
		{
			++curVideoSDK;
			
			if (curVideoSDK < listAds.Count)
			{
				LoadVideo();
			}
			else
			{
				curVideoSDK = 0;
				Invoke ("LoadVideo", 10);
			}
		}
		
		void LoadInter()
		{
			var sdk = listAds[curInterSDK];
			sdk.Load(AdsType.Inter);
		}
		
		void LoadVideo()
		{
			var sdk = listAds[curVideoSDK];
			sdk.Load(AdsType.Video);
		}
		
		public static void ShowAd(AdsType type, bool show = true)
		{
			ShowAd((int)type, show);
		}
		
		public static void ShowAd(int type, bool show = true)
		{
			if (noads && type != (int)AdsType.Video)
				return;
			
			admob.Admob ad = admob.Admob.Instance();
			SDKSystem s = App.SDK;
			
			switch (type)
			{
			case (int)AdsType.Banner:
				s.listAds[0].Show(AdsType.Banner, show);
				break;
				
			case (int)AdsType.Inter:
				{
					IAdsSDK sdk = s.CurInterSDK;
					if (sdk.Ready(AdsType.Inter))
					{
						sdk.Show(AdsType.Inter);
					}
					else
					{
						s.LoadInter();
					}
				}
				break;
				
			case (int)AdsType.Video:
				{
					IAdsSDK sdk = s.CurVideoSDK;
					if (sdk.Ready(AdsType.Video))
					{
						sdk.Show(AdsType.Video);
					}
					else
					{
						s.LoadVideo();
					}
				}
				break;
			}
		}
		
		public static bool IsVideoReady()
		{								
			return IsAdsReady(AdsType.Video);
		}
		
		public static bool IsAdsReady(AdsType type = AdsType.Video)
		{
			SDKSystem s = App.SDK;
			if (type == AdsType.Inter)
			{
				return s.CurInterSDK.Ready(type);
			}
			else if (type == AdsType.Video)
			{
				return s.CurVideoSDK.Ready(type);
			}
			else
			{
                return s.listAds[0].Ready(type);
            }

        }

	}

}
