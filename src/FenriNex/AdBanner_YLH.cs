/*
 * Runs one banner cycle through the Tencent.GDT SDK for the settings in an AdBanner. Each
 * LoadAndShowBanner call closes any held banner, then creates a new UnifiedBannerAd from adCode
 * and the width and height cast to int. It registers this object as the listener and starts
 * loading and showing in a single call. CloseBannerAdView calls CloseAd and forgets the ad.
 * OnError only forgets it. The other callbacks only log.
 */
using Tencent.GDT;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 优量汇(腾讯GDT)横幅广告。
    /// </summary>
    public class AdBanner_YLH : IUnifiedBannerAdListener
    {
        private readonly AdBanner adBanner;
        private UnifiedBannerAd bannerAd;

        public AdBanner_YLH(AdBanner adBanner)
        {
            this.adBanner = adBanner;
        }

        /// <summary>
        /// 用 adCode 和宽高读取并显示横幅
        /// </summary>
        public void LoadAndShowBanner()
        {
            CloseBannerAdView();
            Log.Info("AdBanner_YLH load " + adBanner.adCode);
            // The (int) casts drop any fraction, so 90.5 becomes 90.
            bannerAd = new UnifiedBannerAd(adBanner.adCode, (int)adBanner.Width, (int)adBanner.Height);
            bannerAd.SetListener(this);
            bannerAd.LoadAndShowAd();
        }

        /// <summary>
        /// 关闭横幅
        /// </summary>
        public void CloseBannerAdView()
        {
            if (bannerAd == null) return;
            Log.Info("AdBanner_YLH close " + adBanner.adCode);
            bannerAd.CloseAd();
            bannerAd = null;
        }

        public void OnAdLoaded()
        {
            Log.Info("AdBanner_YLH OnAdLoaded");
        }

        public void OnError(AdError error)
        {
            Log.Warning("AdBanner_YLH OnError {0}: {1}", error.GetErrorCode(), error.GetErrorMsg());
            // The reference is cleared without calling CloseAd, so a later CloseBannerAdView
            // returns at once instead of closing this ad.
            bannerAd = null;
        }

        public void OnAdExposured()
        {
            Log.Info("AdBanner_YLH OnAdExposured");
        }

        public void OnAdClosed()
        {
            Log.Info("AdBanner_YLH OnAdClosed");
        }
    }
}
