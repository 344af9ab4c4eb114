/*
 * Plays one rewarded video per public LoadAndPlay call and reports through a callback whether the
 * reward was verified. That call subscribes to the web request events and asks
 * NetHandle.GetAdParams for the ad. A matching reply stores the play id, code and provider, then
 * calls the private LoadAndPlay, which builds a fresh provider object. OnCloseAd unsubscribes,
 * passes the result to the callback and disposes the provider object. The failure paths here call
 * it with false.
 */
using System;
using UnityEngine;
using GameFramework.Event;
using UnityGameFramework.Runtime;
using LitJson;

namespace FenriNex
{
    public class AdRewardVideo
    {
        private AdRewardVideo_YLH adYLH;
        private AdRewardVideo_CSJ adCSJ;

        public string AdName = "";

        internal int adPlayId = 0;
        internal string adCode = "";
        internal string adBoss = "";
        internal string userId = "";
        /// <summary>
        /// The callback receives the rewardVerify flag given to OnCloseAd. Every failure path in
        /// this class passes false.
        /// </summary>
        Action<bool> CallFinish;

        /// <summary>
        /// 获取广告播放ID，并播放视频
        /// </summary>
        /// <param name="adName"></param>
        public void LoadAndPlay(string userId, string adName, Action<bool> callFinish)
        {
            this.AdName = adName;
            this.userId = userId;
            this.CallFinish = callFinish;

            // The handlers are subscribed on each call and removed only in OnCloseAd, so every
            // request must end in OnCloseAd or they stay registered.
            GameEntry.Event.Subscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Subscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
            if (GameEntry.Base.EditorResourceMode)
            {
                this.AdName = "reward1";
            }
            serialId_GetAdParams = NetHandle.GetAdParams(this, this.AdName);
        }

        /// <summary>
        /// 读取并播放广告
        /// </summary>
        private void LoadAndPlay()
        {
            if (adBoss == AdManager.ADBOSS_YLH)
            {
                // A new provider object is made for each play. An adBoss that matches neither key
                // plays nothing and never calls the callback.
                adYLH = new AdRewardVideo_YLH(this);
                adYLH.LoadAndPlay();
            }
            else if (adBoss == AdManager.ADBOSS_CSJ)
            {
                adCSJ = new AdRewardVideo_CSJ(this);
                adCSJ.LoadAndPlay();
            }
        }

        /// <summary>
        /// 视频播放完成评估味有奖励
        /// </summary>
        /// <param name="rewardVerify"></param>
        public void OnCloseAd(bool rewardVerify)
        {
            GameEntry.Event.Unsubscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Unsubscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);

            Log.Info("OnCloseAd.." + adBoss + " rewardVerify=" + rewardVerify);
            Utils.ShowMsg("OnCloseAd.." + adBoss + " rewardVerify=" + rewardVerify, 1f);
            if (CallFinish!=null) CallFinish(rewardVerify);

            // Only one object is disposed, with YLH taking precedence. The fields are not cleared
            // afterwards.
            if (adYLH != null) adYLH.DisposeAds();
            else if (adCSJ != null) adCSJ.DisposeAds();
        }

        #region 网络

        int serialId_GetAdParams = 0;

        void OnWebRequestSuccess(object sender, GameEventArgs e)
        {
            WebRequestSuccessEventArgs ne = (WebRequestSuccessEventArgs)e;
            if (ne.UserData != this) return;

            // Any exception raised while reading the reply is logged and then falls through to the
            // failure message.
            try
            {
                JsonData json;
                NetHandle.parseApiData(ne.GetWebResponseBytes(), out json);
                if (Utils.ToInt(json["Result"]) == 0 && json["ModelObject"]["AdList"].Count > 0)
                {
                    adPlayId = Utils.ToInt(json["ModelObject"]["AdPlayId"]);
                    JsonData adInfo = json["ModelObject"]["AdList"][0];

                    adCode = adInfo["AdCode"].ToString();
                    adBoss = adInfo["AdBoss"].ToString();
                    LoadAndPlay();
                    // This returns so that the failure message and OnCloseAd(false) below run only
                    // when the reply is unusable.
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
            Utils.ShowMsg("视频获取失败，请稍后再试", 1f);
            OnCloseAd(false);
        }

        private void OnWebRequestFailure(object sender, GameEventArgs e)
        {
            WebRequestFailureEventArgs ne = (WebRequestFailureEventArgs)e;

            Log.Warning("api request error=> '{0}'.", ne.ErrorMessage);
            // The warning is written for every failed request, but only a failure of this
            // instance's request ends the round with false.
            if (ne.UserData != this) return;
            Utils.ShowMsg("视频获取失败，请稍后再试", 1f);
            OnCloseAd(false);
        }

        #endregion
    }
}
