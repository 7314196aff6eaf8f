// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), not the SDK: every ad loads at once, and
// showing one is a log line; a rewarded video shown grants its reward.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public Builder TagForChildDirectedTreatment(bool tag) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }

        public void LoadAd(AdRequest request) { Show(); }
        public void Show() { Debug.Log("ad: banner shown"); }
        public void Hide() { Debug.Log("ad: banner hidden"); }
    }

    public class InterstitialAd
    {
        private bool _loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { _loaded = true; }
        public bool IsLoaded() { return _loaded; }

        public void Show()
        {
            _loaded = false;
            Debug.Log("ad: interstitial shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd _instance;
        private bool _loaded;

        public static RewardBasedVideoAd Instance { get { return _instance ?? (_instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return _loaded; }

        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Debug.Log("ad: rewarded video shown");
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
