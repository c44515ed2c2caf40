// Stand-in for the ads SDK (GoogleMobileAds.Api): banner, interstitial and rewarded video load and "show" without a network; nothing is shown, each step is logged.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class Reward : EventArgs { }

    public abstract class Ad
    {
        // Game seconds a load takes (after the scene's Start, as over a network) and a shown ad stays open.
        private const float LoadSeconds = 0.5f;
        private const float ShowSeconds = 1f;

        private bool loaded = false;
        private bool destroyed = false;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        // Loaded when a unit id is given, failed when it is empty.
        internal void Load(string adUnitId)
        {
            Step("LoadAd " + adUnitId);
            Host.Post(() =>
            {
                if (destroyed)
                {
                    return;
                }
                loaded = !string.IsNullOrEmpty(adUnitId);
                if (loaded)
                {
                    Step("loaded");
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    Step("failed to load: no ad unit id");
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
                }
            }, LoadSeconds);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Opening now, closed when the ad is over; a loaded ad shows once.
        public void Show()
        {
            if (!loaded)
            {
                Step("Show: not loaded");
                return;
            }
            loaded = false;
            Step("opening");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Opened();
            Host.Post(() =>
            {
                Finishing();
                Step("closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }, ShowSeconds);
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
            Step("Destroy");
        }

        protected virtual void Opened() { }
        protected virtual void Finishing() { }

        protected void Step(string step)
        {
            Host.Log(string.Format("[Ads] {0} {1}", GetType().Name, step));
        }
    }

    public class BannerView : Ad
    {
        private string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request) { Load(adUnitId); }
    }

    public class InterstitialAd : Ad
    {
        private string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request) { Load(adUnitId); }
    }

    public class RewardBasedVideoAd : Ad
    {
        private static RewardBasedVideoAd instance = null;

        static RewardBasedVideoAd()
        {
            Host.Resetting += () => instance = null;
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId) { Load(adUnitId); }

        protected override void Opened()
        {
            Step("started");
            OnAdStarted?.Invoke(this, EventArgs.Empty);
        }

        protected override void Finishing()
        {
            Step("rewarded");
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
