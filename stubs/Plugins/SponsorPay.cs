// Stand-in for the Fyber (SponsorPay) ads plugin: no ad network here, so every request is answered at once
// through the registered events: offers and interstitials are available, a shown interstitial closes and a
// started rewarded video ends "CLOSE_FINISHED".
using System;
using UnityEngine;

namespace SponsorPay
{
	public class SponsorPayPlugin
	{
		public event Action<string> OnNativeExceptionReceived;
		public event Action<bool> OnBrandEngageRequestResponseReceived;
		public event Action<string> OnBrandEngageRequestErrorReceived;
		public event Action<string> OnBrandEngageResultReceived;
		public event Action<bool> OnInterstitialRequestResponseReceived;
		public event Action<string> OnInterstitialRequestErrorReceived;
		public event Action<string> OnInterstitialStatusCloseReceived;
		public event Action<string> OnInterstitialStatusErrorReceived;

		public void EnableLogging(bool shouldEnableLogging)
		{
		}

		public void ShowBrandEngageRewardNotification(bool showNotification)
		{
		}

		public void ShowVCSNotifications(bool showNotification)
		{
		}

		public void Start(string appId, string userId, string securityToken)
		{
		}

		public void RequestInterstitialAds()
		{
			if (OnInterstitialRequestResponseReceived != null)
				OnInterstitialRequestResponseReceived(true);
		}

		public void ShowInterstitialAd()
		{
			if (OnInterstitialStatusCloseReceived != null)
				OnInterstitialStatusCloseReceived("ReasonUserClosedAd");
		}

		public void RequestBrandEngageOffers(string currencyName, bool queryVCS)
		{
			if (OnBrandEngageRequestResponseReceived != null)
				OnBrandEngageRequestResponseReceived(true);
		}

		public void StartBrandEngage()
		{
			if (OnBrandEngageResultReceived != null)
				OnBrandEngageResultReceived("CLOSE_FINISHED");
		}
	}

	/// <summary>The plugin's host component; it creates the plugin instance when added.</summary>
	public class SponsorPayPluginMonoBehaviour : MonoBehaviour
	{
		public static SponsorPayPlugin PluginInstance;

		void Awake()
		{
			PluginInstance = new SponsorPayPlugin();
		}
	}
}
