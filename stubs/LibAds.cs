// Replacement for the outside ad libraries (AdvertisingPack, AdsLoader, UnityMonetizationContent, AdRewardManager, IntervalAds, MopubController): plain stand-ins that write what they are asked to the console. No ad is paid; the only one "shown" is IntervalAds' interstitial, printed.
using System;
using System.Collections;
using System.Linq;
using AdSdk;
using UnityEngine;

namespace AdvertisingPack
{
    // Only the interstitial is ever "shown" (IntervalAds); the rewarded video's events are never raised.
#pragma warning disable CS0067
    public static class Advertising
    {
        public static class Interstitial
        {
            public static event Action OnImpression;
            public static event Action OnFinished;

            /// <summary>An interstitial starts and ends at once: nothing is drawn, nothing paid.</summary>
            internal static void Show()
            {
                Debug.Log("[ads] interstitial shown");
                OnImpression?.Invoke();
                OnFinished?.Invoke();
            }
        }

        public static class RewardedVideo
        {
            public static event Action OnImpression;
            public static event Action OnClosed;
            public static event Action OnSuccess;
        }
    }
#pragma warning restore CS0067
}

/// <summary>
/// Starts the ad SDKs (the ISdkAdapter components on its object and children) when it starts,
/// waits while any is still WAITING, then tells its listeners whether ads are ready. A listener
/// added after that is told at once.
/// </summary>
public class AdsLoader : MonoBehaviour
{
    private static Action<bool> onLoad;
    private static bool loaded;
    private static bool adsReady;

    public static void AddOnLoadListener(Action<bool> listener)
    {
        if (loaded)
        {
            listener(adsReady);
        }
        else
        {
            onLoad += listener;
        }
    }

    public static void RemoveOnLoadListener(Action<bool> listener)
    {
        onLoad -= listener;
    }

    private void Start()
    {
        if (!loaded)
        {
            StartCoroutine(Load());
        }
    }

    private IEnumerator Load()
    {
        ISdkAdapter[] adapters = GetComponentsInChildren<ISdkAdapter>();
        foreach (ISdkAdapter adapter in adapters)
        {
            adapter.Init(((Component)adapter).name);
        }
        while (adapters.Any(a => a.info.status == SDKStatus.WAITING))
        {
            yield return null;
        }
        foreach (ISdkAdapter adapter in adapters)
        {
            Debug.Log("[ads] SDK " + adapter.info.name + ": " + adapter.info.status + " (" + adapter.info.message + ")");
        }
        adsReady = adapters.Length > 0 && adapters.All(a => a.info.status != SDKStatus.FAILED);
        loaded = true;
        Debug.Log("[ads] loader done, ads ready: " + adsReady);
        Action<bool> listeners = onLoad;
        onLoad = null;
        if (listeners != null)
        {
            listeners(adsReady);
        }
    }
}

/// <summary>
/// Monetization content (placements and remote numbers). No service answers here: it loads
/// nothing, tells its listeners so when it starts (a listener added later is told at once), and
/// every number asked for is 0.
/// </summary>
public class UnityMonetizationContent : MonoBehaviour
{
    private static Action<bool> onLoad;
    private static bool loaded;

    public static void AddOnLoadListener(Action<bool> listener)
    {
        if (loaded)
        {
            listener(false);
        }
        else
        {
            onLoad += listener;
        }
    }

    public static void RemoveOnLoadListener(Action<bool> listener)
    {
        onLoad -= listener;
    }

    /// <summary>A remote number by key (delays, reward amounts): none is held, so 0. The flag's meaning is not seen in src; it is ignored.</summary>
    public static float GetDelay(string key, bool flag)
    {
        Debug.Log("[ads] monetization value " + key + ": none held, 0");
        return 0f;
    }

    private void Start()
    {
        if (loaded)
        {
            return;
        }
        loaded = true;
        Debug.Log("[ads] monetization content: no service, nothing loaded");
        Action<bool> listeners = onLoad;
        onLoad = null;
        if (listeners != null)
        {
            listeners(false);
        }
    }
}

/// <summary>Which reward a finished rewarded ad would pay. No ad finishes here, so none is set (-1).</summary>
public class AdRewardManager : MonoSingleton<AdRewardManager>
{
    public int currentRewardType = -1;

    public void SetGameSceneFlag(bool value)
    {
        Debug.Log("[ads] reward manager: game scene active " + value);
    }
}

/// <summary>Interval ads: the instance present in the scene shows an interstitial every Interval seconds of play, later while held.</summary>
public class IntervalAds : MonoBehaviour
{
    const float Interval = 60f;

    public static IntervalAds Instance { get; private set; }
    private float next;
    private float holdUntil;

    private void Awake()
    {
        Instance = this;
        next = Time.time + Interval;
    }

    private void Update()
    {
        if (Time.time < next || Time.time < holdUntil) return;
        next = Time.time + Interval;
        AdvertisingPack.Advertising.Interstitial.Show();
    }

    public void HoldIntervalAdsForSeconds(float seconds)
    {
        holdUntil = Mathf.Max(holdUntil, Time.time + seconds);
        Debug.Log("[ads] interval ads held for " + seconds + " s");
    }
}

public static class MopubController
{
    /// <summary>Whether ads can be shown. No ad service runs here, so false.</summary>
    public static bool Ads = false;
}
