// Stand-in for the mobile ads plug-in: banners, interstitials and the rewarded video. A load raises
// the loaded event; showing an interstitial raises closed; showing a rewarded video raises rewarded,
// then closed. What a player would see goes to the log. Only a test sets the switch that makes loads fail.
using System;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    public static class AdTestSwitch
    {
        /// <summary>Set by tests only: every load then fails.</summary>
        public static bool failLoads;
    }
}

namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class BannerView
    {
        readonly string adUnitId;
        bool loaded, shown;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) => loaded = !AdTestSwitch.failLoads;

        /// <summary>A banner that has loaded is seen until it is hidden.</summary>
        public void Show()
        {
            if (loaded && !shown) HostLog.Write("banner ad shown (" + adUnitId + ")");
            shown = loaded;
        }

        public void Hide()
        {
            if (shown) HostLog.Write("banner ad hidden");
            shown = false;
        }

        public void Destroy() => Hide();
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            if (AdTestSwitch.failLoads) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
            else OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            HostLog.Write("interstitial ad shown (" + adUnitId + ")");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Reward : EventArgs { }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            if (AdTestSwitch.failLoads) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
            else OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            HostLog.Write("rewarded video shown (" + adUnitId + ")");
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
