// Stand-in for the ad service: it shows no ad and only prints the id of the one asked for.
using System;

public static class MoPubAds
{
    public static string _interstitialOnSelectionId = "interstitial-selection";
    public static string _interstitialOnGpEndId = "interstitial-gameplay-end";
    public static string _interstitialOnExit = "interstitial-exit";

    public static void showAd(string adUnitId) => Console.WriteLine("ad: " + adUnitId);
}
