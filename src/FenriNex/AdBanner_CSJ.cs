/*
 * Runs one banner load-and-show cycle through the ByteDance.Union SDK for the settings held in an
 * AdBanner. LoadAndShowBanner drops any banner it holds, builds a slot from adCode and the width
 * and height cast to int, and asks a cached AdNative to load it, with this object as the listener.
 * When the SDK calls OnBannerAdLoad, the delivered banner replaces the held one and is shown. A
 * load error is only logged and leaves the current banner as it is.
 */
using ByteDance.Union;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 穿山甲横幅广告。
    /// </summary>
    public class AdBanner_CSJ : IBannerAdListener
    {
        private readonly AdBanner adBanner;
        private AdNative adNative;
        private BannerAd bannerAd;

        public AdBanner_CSJ(AdBanner adBanner)
        {
            this.adBanner = adBanner;
        }

        /// <summary>
        /// 用 adCode 和宽高读取横幅，读取成功后显示
        /// </summary>
        public void LoadAndShowBanner()
        {
            CloseBannerAdView();
            Log.Info("AdBanner_CSJ load " + adBanner.adCode);
            // The AdNative is created on the first load and reused by every later load of this
            // object.
            if (adNative == null) adNative = SDK.CreateAdNative();
            AdSlot adSlot = new AdSlot.Builder()
                .SetCodeId(adBanner.adCode)
                .SetImageAcceptedSize((int)adBanner.Width, (int)adBanner.Height)
                .Build();
            adNative.LoadBannerAd(adSlot, this);
        }

        /// <summary>
        /// 关闭横幅
        /// </summary>
        public void CloseBannerAdView()
        {
            if (bannerAd == null) return;
            Log.Info("AdBanner_CSJ close " + adBanner.adCode);
            bannerAd.Dispose();
            bannerAd = null;
        }

        public void OnError(int code, string message)
        {
            Log.Warning("AdBanner_CSJ OnError {0}: {1}", code, message);
        }

        public void OnBannerAdLoad(BannerAd ad)
        {
            Log.Info("AdBanner_CSJ OnBannerAdLoad");
            // Closing again here disposes a banner delivered by an earlier request: if
            // LoadAndShowBanner is called twice before either callback, the second delivery
            // disposes the first.
            CloseBannerAdView();
            bannerAd = ad;
            bannerAd.Show();
        }
    }
}
