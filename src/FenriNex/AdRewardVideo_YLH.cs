/*
 * Plays one rewarded video through the Tencent.GDT SDK and reports to the owning AdRewardVideo
 * whether a reward was earned. LoadAndPlay disposes the previous ad and clears the reward flag. It
 * then creates a RewardVideoAd for adCode and passes userId and the adPlayId text as server-side
 * verification options before loading. OnAdLoaded shows the video, and OnReward sets the flag.
 * OnAdClosed passes the flag to OnCloseAd, while OnError passes false.
 */
using Tencent.GDT;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 优量汇(腾讯GDT)激励视频：读取后播放，关闭时回报是否获得奖励。
    /// </summary>
    public class AdRewardVideo_YLH : IRewardVideoAdListener
    {
        private readonly AdRewardVideo adRewardVideo;
        private RewardVideoAd rewardAd;
        private bool rewardVerify;

        public AdRewardVideo_YLH(AdRewardVideo adRewardVideo)
        {
            this.adRewardVideo = adRewardVideo;
        }

        /// <summary>
        /// 用 adCode 和 userId 读取并播放视频
        /// </summary>
        public void LoadAndPlay()
        {
            DisposeAds();
            rewardVerify = false;
            Log.Info("AdRewardVideo_YLH load " + adRewardVideo.adCode);
            rewardAd = new RewardVideoAd(adRewardVideo.adCode);
            rewardAd.SetListener(this);
            // These options are set on the ad before LoadAd is called, so they are in place when
            // the load starts.
            rewardAd.SetServerSideVerificationOptions(adRewardVideo.userId, adRewardVideo.adPlayId.ToString());
            rewardAd.LoadAd();
        }

        /// <summary>
        /// 释放广告
        /// </summary>
        public void DisposeAds()
        {
            if (rewardAd == null) return;
            Log.Info("AdRewardVideo_YLH dispose");
            rewardAd.Dispose();
            rewardAd = null;
        }

        public void OnAdLoaded()
        {
            Log.Info("AdRewardVideo_YLH OnAdLoaded, play");
            // This uses the rewardAd assigned in LoadAndPlay. If the ad was disposed in between,
            // rewardAd is null here.
            rewardAd.ShowAD();
        }

        public void OnError(AdError error)
        {
            Log.Warning("AdRewardVideo_YLH OnError {0}: {1}", error.GetErrorCode(), error.GetErrorMsg());
            adRewardVideo.OnCloseAd(false);
        }

        public void OnReward()
        {
            Log.Info("AdRewardVideo_YLH OnReward");
            // The flag is only ever set to true here and is cleared only by the next LoadAndPlay.
            rewardVerify = true;
        }

        public void OnAdClosed()
        {
            Log.Info("AdRewardVideo_YLH OnAdClosed");
            adRewardVideo.OnCloseAd(rewardVerify);
        }
    }
}
