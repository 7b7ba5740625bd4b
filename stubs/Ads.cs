// Stand-in for the ad network service: there is no network. Requests, shows and removals go to
// DeviceLog; an interstitial or reward video ends at once through OnAdsFinished, a reward video as
// skipped (null) unless a test's own call to GrantReward granted one.
using System;
using UnityEngine;

public static class Ads
{
    public enum AdsType { banner, interstitial, rewardVideo }

    public static Action<AdsType, string, double> OnAdsFinished;
    static string rewardType;
    static double rewardAmount;

    /// <summary>
    /// For tests only: the next reward video ends with this reward instead of skipped.
    /// </summary>
    public static void GrantReward(string type, double amount)
    {
        rewardType = type;
        rewardAmount = amount;
    }

    public static void RequestAds(AdsType type) { DeviceLog.Add("ad request " + type); }

    public static void DestoryAds(AdsType type) { DeviceLog.Add("ad remove " + type); }

    public static void ShowAds(AdsType type)
    {
        DeviceLog.Add("ad show " + type);
        if (type == AdsType.banner) return;
        string granted = type == AdsType.rewardVideo ? rewardType : null;
        double amount = granted == null ? 0 : rewardAmount;
        rewardType = null;
        if (OnAdsFinished != null) OnAdsFinished(type, granted, amount);
    }
}
