/*
 * Wraps the SponsorPay plugin as a persistent single instance that requests and shows interstitial
 * and rewarded video ads, and turns the plugin's events into one-shot boolean callbacks. Awake
 * claims the static instance, attaches the plugin host component, subscribes the handlers and
 * starts the SDK, so Load and Show calls rely on Awake having run first. Each Load or Show call
 * stores the caller's callback in a field. The matching response or error handler invokes that
 * callback once and then clears it.
 */
using System;
using SponsorPay;
using UnityEngine;

public class AdvertManager : MonoBehaviour
{
    /// <summary>
    /// These strings are compared against the message from OnBrandEngageResultReceived. Only the
    /// finished value counts as a completed video.
    /// </summary>
    private const string videoFinished = "CLOSE_FINISHED";
    private const string videoAborted = "CLOSE_ABORTED";
    private const string videoError = "ERROR";

    public static string FyberAppIdAndroid = "YOUR_FYBER_APP_ID";
    public static string FyberSecurityTokenAndroid = "YOUR_FYBER_SECURITY_TOKEN";
    public static string FyberAppIdIos;
    public static string FyberSecurityTokenIos;

    /// <summary>
    /// Set by the first AdvertManager to wake. It stays null until then, so Instance returns null
    /// if it is read before any Awake.
    /// </summary>
    private static AdvertManager instance;

    public static AdvertManager Instance { get { return instance; } }

    // instance of the SponsorPayPlugin
    private SponsorPayPlugin sponsorPayPlugin;

    /// <summary>
    /// One pending callback per operation. A second Load or Show before the response replaces the
    /// stored callback without calling the old one, so only the latest caller hears the result.
    /// </summary>
    private Action<bool> loadInterstitialResult;
    private Action<bool> loadRewardVideoResult;
    private Action<bool> showRewardVideoResult;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Awake()
    {
        // Only the first instance subscribes to the plugin events, so each event is handled by a
        // single manager.
        if (instance == null)
        {
            instance = this;

            // use this GameObject as the host of SponsorPayPluginMonoBehaviour
            gameObject.AddComponent<SponsorPayPluginMonoBehaviour>();

            // make this GameObject persistent
            DontDestroyOnLoad(gameObject);

            // get the plugin instance
            sponsorPayPlugin = SponsorPayPluginMonoBehaviour.PluginInstance;

            // register event handlers
            sponsorPayPlugin.OnNativeExceptionReceived += OnNativeExceptionReceivedFromSDK;

            // Brand Engage events
            sponsorPayPlugin.OnBrandEngageRequestResponseReceived += OnSPBrandEngageResponseReceived;
            sponsorPayPlugin.OnBrandEngageRequestErrorReceived += OnSPBrandEngageErrorReceived;
            sponsorPayPlugin.OnBrandEngageResultReceived += OnMBEResultReceived;

            // Interstitial ad events
            sponsorPayPlugin.OnInterstitialRequestResponseReceived += OnSPInterstitialResponseReceived;
            sponsorPayPlugin.OnInterstitialRequestErrorReceived += OnSPInterstitialErrorReceived;
            sponsorPayPlugin.OnInterstitialStatusCloseReceived += OnSPInterstitialStatusCloseReceived;
            sponsorPayPlugin.OnInterstitialStatusErrorReceived += OnSPInterstitialStatusErrorReceived;

            sponsorPayPlugin.EnableLogging(false);

            // notifications settings
            sponsorPayPlugin.ShowBrandEngageRewardNotification(false);
            sponsorPayPlugin.ShowVCSNotifications(false);

            sponsorPayPlugin.Start(FyberAppIdAndroid, null, FyberSecurityTokenAndroid);
        }
        else if (instance.gameObject != gameObject)
        {
            // A later copy, for example one in a reloaded scene, removes its whole GameObject so
            // the persistent instance stays the only one.
            Destroy(gameObject);
        }
    }

    private void OnNativeExceptionReceivedFromSDK(string message)
    {
        Debug.LogError("Exception form FyberAdProvider plugin: " + message);
    }

    // Interstitial

    public void LoadInterstitial(Action<bool> result = null)
    {
        Debug.Log("FyberAdProvider loadInterstitial");

        // Stored before the request so the response handler can find it. A null result just means
        // nobody is told.
        loadInterstitialResult = result;
        sponsorPayPlugin.RequestInterstitialAds();
    }

    public void ShowInterstitial()
    {
        sponsorPayPlugin.ShowInterstitialAd();
    }

    /// <summary>
    /// Trace: LoadInterstitial(cb) followed by a response of true calls cb(true) and clears the
    /// field, so a repeated response calls nothing.
    /// </summary>
    public void OnSPInterstitialResponseReceived(bool adsAvailable)
    {
        Debug.Log("OnSPInterstitialResponseReceived: " + adsAvailable);

        if (loadInterstitialResult != null)
            loadInterstitialResult(adsAvailable);

        loadInterstitialResult = null;
    }

    public void OnSPInterstitialErrorReceived(string errorMessage)
    {
        Debug.Log("OnSPInterstitialErrorReceived: " + errorMessage);

        if (loadInterstitialResult != null)
            loadInterstitialResult(false);

        loadInterstitialResult = null;
    }

    /// <summary>
    /// A close or a display error reports false to any load callback still pending. After a normal
    /// load the field is already null, so nothing is called.
    /// </summary>
    public void OnSPInterstitialStatusCloseReceived(string closeReason)
    {
        Debug.Log("OnSPInterstitialStatusCloseReceived: " + closeReason);

        if (loadInterstitialResult != null)
            loadInterstitialResult(false);

        loadInterstitialResult = null;
    }

    public void OnSPInterstitialStatusErrorReceived(string errorMessage)
    {
        Debug.Log("OnSPInterstitialStatusErrorReceived: " + errorMessage);

        if (loadInterstitialResult != null)
            loadInterstitialResult(false);

        loadInterstitialResult = null;
    }

    // Video

    public void LoadRewardVideo(Action<bool> result = null)
    {
        Debug.Log("FyberAdProvider LoadRewardVideo");

        loadRewardVideoResult = result;
        sponsorPayPlugin.RequestBrandEngageOffers(null, true);
    }

    public void ShowRewardVideo(Action<bool> result = null)
    {
        Debug.Log("FyberAdProvider showRewardVideoResult");

        // Overwrites any earlier show callback. It is answered by OnMBEResultReceived, not by the
        // offer request handlers.
        showRewardVideoResult = result;
        sponsorPayPlugin.StartBrandEngage();
    }

    public void OnSPBrandEngageResponseReceived(bool offersAvailable)
    {
        Debug.Log("OnSPBrandEngageResponseReceived: " + offersAvailable);

        if (loadRewardVideoResult != null)
            loadRewardVideoResult(offersAvailable);

        loadRewardVideoResult = null;
    }

    public void OnSPBrandEngageErrorReceived(string message)
    {
        Debug.Log("OnSPBrandEngageErrorReceived: " + message);

        if (loadRewardVideoResult != null)
            loadRewardVideoResult(false);

        loadRewardVideoResult = null;
    }

    public void OnMBEResultReceived(string message)
    {
        Debug.Log("OnMBEResultReceived: " + message);
        // An error is only logged here. The outcome below still treats it like any other
        // non-finished message.
        if (message == videoError)
        {
            Debug.LogError("Show video result error. " + message);
        }
        // Only the finished string gives true. An abort, an error or any other text gives false;
        // for example, CLOSE_ABORTED calls the callback with false.
        if (message == videoFinished)
        {
            if (showRewardVideoResult != null)
                showRewardVideoResult(true);
        }
        else
        {
            if (showRewardVideoResult != null)
                showRewardVideoResult(false);
        }

        // Cleared in every case, so one video result answers one ShowRewardVideo call.
        showRewardVideoResult = null;
    }
}
