/*
 * Plays one rewarded video through the ByteDance.Union SDK and reports to the owning AdRewardVideo
 * whether a reward was granted. LoadAndPlay disposes the previous ad, clears the reward flag and
 * requests a load. The slot carries adCode, userId, and adPlayId as text in the media extra. On
 * load, this object also registers as the interaction listener and shows the video. OnRewardVerify
 * records the SDK's verdict, and OnAdClose passes it to OnCloseAd. A load error passes false, so
 * OnCloseAd is reached on failure as well as after playback.
 */
using ByteDance.Union;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 穿山甲激励视频：读取后播放，关闭时回报是否获得奖励。
    /// </summary>
    public class AdRewardVideo_CSJ : IRewardVideoAdListener, IRewardAdInteractionListener
    {
        private readonly AdRewardVideo adRewardVideo;
        private RewardVideoAd rewardAd;
        /// <summary>
        /// This flag is reset on every load, so a reward from an earlier play cannot carry over
        /// into the next close.
        /// </summary>
        private bool rewardVerify;

        public AdRewardVideo_CSJ(AdRewardVideo adRewardVideo)
        {
            this.adRewardVideo = adRewardVideo;
        }

        /// <summary>
        /// 用 adCode 和 userId 读取视频，读取成功后播放
        /// </summary>
        public void LoadAndPlay()
        {
            DisposeAds();
            rewardVerify = false;
            Log.Info("AdRewardVideo_CSJ load " + adRewardVideo.adCode);
            AdSlot adSlot = new AdSlot.Builder()
                .SetCodeId(adRewardVideo.adCode)
                .SetUserID(adRewardVideo.userId)
                .SetMediaExtra(adRewardVideo.adPlayId.ToString())
                .Build();
            // Unlike the banner class, this creates a fresh AdNative for every load instead of
            // caching one.
            SDK.CreateAdNative().LoadRewardVideoAd(adSlot, this);
        }

        /// <summary>
        /// 释放广告
        /// </summary>
        public void DisposeAds()
        {
            if (rewardAd == null) return;
            Log.Info("AdRewardVideo_CSJ dispose");
            rewardAd.Dispose();
            rewardAd = null;
        }

        public void OnError(int code, string message)
        {
            Log.Warning("AdRewardVideo_CSJ OnError {0}: {1}", code, message);
            // If loading fails, OnCloseAd(false) is called, so the caller's close handling still
            // runs, with no reward.
            adRewardVideo.OnCloseAd(false);
        }

        public void OnRewardVideoAdLoad(RewardVideoAd ad)
        {
            Log.Info("AdRewardVideo_CSJ OnRewardVideoAdLoad, play");
            rewardAd = ad;
            // This object is registered for interaction events before the video is shown, so
            // OnRewardVerify and OnAdClose reach it for this play.
            rewardAd.SetRewardAdInteractionListener(this);
            rewardAd.ShowRewardVideoAd();
        }

        public void OnAdShow()
        {
            Log.Info("AdRewardVideo_CSJ OnAdShow");
        }

        public void OnRewardVerify(bool rewardVerify)
        {
            Log.Info("AdRewardVideo_CSJ OnRewardVerify " + rewardVerify);
            // If the SDK reports more than once, the last value wins and is what OnAdClose passes
            // on.
            this.rewardVerify = rewardVerify;
        }

        public void OnAdClose()
        {
            Log.Info("AdRewardVideo_CSJ OnAdClose");
            adRewardVideo.OnCloseAd(rewardVerify);
        }
    }
}
