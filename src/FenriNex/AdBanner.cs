/*
 * Shows a banner ad from one of two providers, chosen by parameters the server sends back. When no
 * ad code is cached, LoadAndShowBanner asks NetHandle.GetAdParams for them. The reply arrives on
 * the framework event bus and is matched by UserData and serial id. A usable reply stores the play
 * id, code, provider and size, then calls LoadAndShowBanner again, which hands off to the provider
 * object. stateNow is shared by all these paths: it blocks a second show while one is under way,
 * and it goes back to idle when a fetch fails or returns nothing.
 */
using System;
using UnityEngine;
using GameFramework.Event;
using UnityGameFramework.Runtime;
using LitJson;

namespace FenriNex
{
    public class AdBanner : MonoBehaviour
    {
        /// <summary>
        /// A value of -1 means unset. A params reply overwrites Width and Height only with positive
        /// sizes.
        /// </summary>
        public float Width = -1;
        public float Height = -1;
        public float Top = -1;
        public float Bottom = -1;
        public float Left = -1;
        public float Right = -1;

        public string AdName = "";

        private AdBanner_YLH adYLH;
        private AdBanner_CSJ adCSJ;

        /// <summary>
        /// These are set from the first entry of the reply's AdList. A null or empty adCode is what
        /// makes LoadAndShowBanner fetch parameters instead of showing.
        /// </summary>
        internal int adPlayId = 0;
        internal string adCode = null;
        internal string adBoss = null;
        int stateNow = 0;//0:空闲 1:播放 2:关闭
        const int STATE_PLAY = 1;
        const int STATE_CLOSE = 2;

        void Start()
        {
            GameEntry.Event.Subscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Subscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
        }

        private void OnDestroy()
        {
            GameEntry.Event.Unsubscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Unsubscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);

            CloseBannerAdView();
        }

        /// <summary>
        /// 播放广告:如果没有广告参数，则请求广告参数
        /// </summary>
        public void LoadAndShowBanner()
        {
            Log.Info("LoadAndShowBanner.." + stateNow);
            if (GameEntry.Base.EditorResourceMode)
            {
                return;
            }

            // This returns while a show or a params fetch is under way, so repeated calls don't
            // start duplicate requests.
            if (stateNow == STATE_PLAY) return;

            stateNow = STATE_PLAY;
            if (string.IsNullOrEmpty(adCode))
            {
                // The serial id is kept so that OnWebRequestSuccess can pick out the reply to this
                // request.
                serialId_GetAdParams = NetHandle.GetAdParams(this, AdName);
            }
            else
            {
                // Any open view is closed first. Each provider object is created on first use and
                // then reused.
                CloseBannerAdView();
                if (adBoss == AdManager.ADBOSS_YLH)
                {
                    if (adYLH == null) adYLH = new AdBanner_YLH(this);
                    adYLH.LoadAndShowBanner();
                }
                else if (adBoss == AdManager.ADBOSS_CSJ)
                {
                    if (adCSJ == null) adCSJ = new AdBanner_CSJ(this);
                    adCSJ.LoadAndShowBanner();
                }
            }
        }

        /// <summary>
        /// 关闭广告view
        /// </summary>
        public void CloseBannerAdView()
        {
            Log.Info("CloseBannerAdView..");
            stateNow = STATE_CLOSE;

            // Only one provider is closed. YLH is checked first, so the CSJ object is closed only
            // when no YLH object exists.
            if (adYLH != null) adYLH.CloseBannerAdView();
            else if (adCSJ != null) adCSJ.CloseBannerAdView();
        }

        #region 网络

        int serialId_GetAdParams = 0;

        void OnWebRequestSuccess(object sender, GameEventArgs e)
        {
            WebRequestSuccessEventArgs ne = (WebRequestSuccessEventArgs)e;
            // Request events are raised for every web request, so replies sent on behalf of other
            // objects are ignored here.
            if (ne.UserData != this) return;

            Log.Info("OnWebRequestSuccess.." + serialId_GetAdParams + "@" + ne.SerialId);

            if (ne.SerialId == serialId_GetAdParams)
            {
                JsonData json;
                NetHandle.parseApiData(ne.GetWebResponseBytes(), out json);
                // A nonzero Result or an empty AdList leaves the old settings and shows nothing;
                // the banner goes back to idle, so the next show asks again.
                if (Utils.ToInt(json["Result"]) == 0 && json["ModelObject"]["AdList"].Count > 0)
                {
                    adPlayId = Utils.ToInt(json["ModelObject"]["AdPlayId"]);
                    JsonData adInfo = json["ModelObject"]["AdList"][0];

                    adCode = adInfo["AdCode"].ToString();
                    adBoss = adInfo["AdBoss"].ToString();

                    // For example, AdWidth 0 with AdHeight 100 keeps Width as it was and sets
                    // Height to 100.
                    int adWidth = Utils.ToInt(adInfo["AdWidth"]);
                    int adHeight = Utils.ToInt(adInfo["AdHeight"]);
                    if (adWidth > 0) Width = adWidth;
                    if (adHeight > 0) Height = adHeight;

                    // The fetch left the state at playing; it is reset so this call shows the banner.
                    stateNow = 0;
                    LoadAndShowBanner();
                }
                else
                    stateNow = 0;
            }
        }

        private void OnWebRequestFailure(object sender, GameEventArgs e)
        {
            WebRequestFailureEventArgs ne = (WebRequestFailureEventArgs)e;

            Log.Warning("api request error=> '{0}'.", ne.ErrorMessage);
            // A failed params request leaves the banner idle, so the next show asks again.
            if (ne.UserData == this) stateNow = 0;
        }

        #endregion
    }
}
