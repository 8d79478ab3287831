// Stand-in for the company's native bridge (MTApplication / GameApplication): the ad network,
// analytics and haptics. Rewarded and interstitial ads are available and always shown to the end
// unless a test turns them off; analytics events and haptics go to the log (haptics only while the
// game's vibrate switch, MTUtils.IsOpenVibrateEffect, is on); scores go to Social; the banner is a flag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class MTApplication
{
    public enum TapticImpactType { Light, Medium, Heavy }
}

public class GameApplication : MTApplication
{
    public static GameApplication Instance { get; } = new GameApplication();

    public bool RewardedAdAvailable = true;
    public bool InterstitialAdAvailable = true;
    public bool IsBannerShown { get; private set; }

    static GameApplication()
    {
        Engine.OnReset += () =>
        {
            Instance.RewardedAdAvailable = true;
            Instance.InterstitialAdAvailable = true;
            Instance.IsBannerShown = false;
        };
    }

    public void ShowBanner(bool top) { IsBannerShown = true; }
    public void HideBanner() { IsBannerShown = false; }

    public void UnityAnalyticsCustom(string eventName, Dictionary<string, object> data)
    {
        Debug.Log("Analytics: " + eventName + " " + string.Join(" ", data.Select(kv => kv.Key + "=" + kv.Value)));
    }

    public void TapticImpact(TapticImpactType type)
    {
        PropertyInfo vibrate = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("MTUtils")).FirstOrDefault(t => t != null)?.GetProperty("IsOpenVibrateEffect");
        if (vibrate == null || (bool)vibrate.GetValue(null))
        {
            Debug.Log("Haptic: " + type);
        }
    }

    public bool IsInterstitialAdAvailable() { return InterstitialAdAvailable; }

    public void ShowInterstitialAd(Action onClosed)
    {
        Debug.Log("Ad: interstitial shown");
        onClosed?.Invoke();
    }

    public bool IsIncentivizedAdAvailable() { return RewardedAdAvailable; }

    public void ShowIncentivizedAd(Action<bool> onFinished)
    {
        Debug.Log("Ad: rewarded video shown");
        onFinished?.Invoke(true);
    }

    public void ReportScoreToLeaderboard(long score, string leaderboardId)
    {
        Social.ReportScore(score, leaderboardId, null);
    }
}
