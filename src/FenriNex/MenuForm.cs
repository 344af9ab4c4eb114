/*
 * Main menu: shows the player's nickname and avatar, fetches the profile from the server when no
 * nickname is saved, and sends buttons to other scenes and forms. OnOpen subscribes to web request
 * events and calls showInfo. When there is no local nickname, showInfo requests the profile and
 * flags a first install. The success handler saves the returned name and head id and calls
 * showInfo again, which now displays them and opens the name-creation form once. OnResume picks up
 * changes made by forms opened over the menu, and OnUpdate handles a two-press Escape exit.
 */
using GameFramework.Event;
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Spine.Unity;
using DG.Tweening;

namespace FenriNex
{
    public class MenuForm : UGuiForm
    {

        [SerializeField] private Image topHead = null;
        [SerializeField] private Text nickName = null;
        [SerializeField] private Button QQ = null;
        [SerializeField] private SkeletonGraphic sign = null;
        /// <summary>
        /// Time of the Escape press that last showed the exit hint.
        /// </summary>
        private float m_LastClickBackTime;
        private int m_selectHeadId;
        /// <summary>
        /// Set when the profile had to be fetched, so that CreateForm opens once after the data
        /// arrives.
        /// </summary>
        private bool isFirstInstall;
        private bool isSubEvent;
        /// <summary>
        /// Name currently on screen. OnResume compares against it to skip refreshes that change
        /// nothing.
        /// </summary>
        private string m_nickName = "";
        private void Awake()
        {
            Transform startTrans = this.transform.Find("btnKaishiYX");
            DOTween.Sequence().Append(startTrans.DOScale(1.2f, 1f).SetEase(Ease.Linear)).SetLoops(-1, LoopType.Yoyo);
        }
        /// <summary>
        /// 界面打开时被调用。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            SetAutoLogPage(PageId.Menu);
            GameEntry.Event.Subscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Subscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
            QQ.transform.GetChild(0).GetComponent<Text>().text = GameEntry.Config.GetString("QQNum");
            // 首次运行（showInfo 记下注册时间之前）打开隐私引导。
            if (SettingUtility.IsAppInstall())
            {
                GameEntry.UI.OpenUIForm(UIFormId.MsgInfoGuideForm);
            }
            showInfo();
            sign.AnimationState.SetAnimation(0, "animation", true);
            DataLog.Instance.TestEvent("menuForm 0504 1:12..");
        }
        void showInfo()
        {
            m_nickName = SettingUtility.GetNickName();
            if (m_nickName == "")
            {
                // Passes this form as userData so that the web handlers can ignore replies meant
                // for other forms.
                NetHandle.GetUseInfo(this);
                isFirstInstall = true;
                SettingUtility.SetRegisterTime();
            }
            else
            {
                nickName.text = m_nickName;
                m_selectHeadId = SettingUtility.GetHeadId();
                ResourceUtility.SetImage_Async(topHead, AssetUtility.GetHeadAsset(m_selectHeadId), null);

                if (isFirstInstall)
                {
                    GameEntry.UI.OpenUIForm(UIFormId.CreateForm, null);
                    isFirstInstall = false;
                }
            }
        }
        /// <summary>
        /// 界面关闭时被调用。
        /// </summary>
        /// <param name="isShutdown">是否是关闭界面引擎时触发。</param>
        /// <param name="userData">用户自定义数据。</param>
        protected override void OnClose(bool isShutdown, object userData)
        {
            // Balances the subscriptions made in OnOpen.
            GameEntry.Event.Unsubscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Unsubscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
            base.OnClose(isShutdown, userData);
        }
        protected override void OnResume()
        {
            base.OnResume();
            string nickStr = SettingUtility.GetNickName();
            // An empty name means the profile has not arrived yet, and the success handler will
            // update the display when it does.
            if (nickStr == "")
            {
                return;
            }
            if (nickStr != m_nickName)
            {
                m_nickName = nickStr;
                nickName.text = m_nickName;
            }
            int headId = SettingUtility.GetHeadId();
            if (headId != m_selectHeadId)
            {
                m_selectHeadId = headId;
                ResourceUtility.SetImage_Async(topHead, AssetUtility.GetHeadAsset(m_selectHeadId), null);
            }
        }
        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // The first press, or a press more than 2 s after the last hint, shows the hint and
            // restarts the window. A later press within 2 s closes the form and exits.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (Time.time - m_LastClickBackTime > 2f)
                {
                    m_LastClickBackTime = Time.time;
                    Utils.ShowMsg("再次点击将退出应用");
                }
                else if (Time.time > m_LastClickBackTime)
                {
                    Close(true);
                    Utils.ExitApp();
                }
            }
        }

        public void test(string res)
        {
            Log.Info("test==>" + res);
            Utils.ShowMsg("res===" + res, 1f);
        }

        /// <summary>
        /// 进入设置界面。
        /// </summary>        
        public void EnterSetting()
        {
            GameEntry.UI.OpenUIForm(UIFormId.SettingForm, this);
        }
        public void EnterNickName()
        {
            GameEntry.UI.OpenUIForm(UIFormId.CreateForm, this);
        }
        /// <summary>
        /// 进入开始游戏
        /// </summary>    
        public void EnterStartGame()
        {
            Utils.ChangeScene(SceneId.LevelMap);
        }
        /// <summary>
        /// 进入无尽模式
        /// </summary>    
        public void EnterSurvival()
        {
            // Stores -1 for endless mode, where LevelMapForm stores a level number.
            SettingUtility.SetLevelFighting(-1);
            Utils.ChangeScene(SceneId.Game);
        }
        /// <summary>
        /// 进入技能界面
        /// </summary>    
        public void EnterSkill()
        {
            Utils.ChangeScene(SceneId.Skill);
        }
        public void EnterAvatar()
        {
            GameEntry.UI.OpenUIForm(UIFormId.AvatarForm, this);
        }
        public void EnterHead()
        {
            GameEntry.UI.OpenUIForm(UIFormId.HeadForm, this);
        }
        public void EnterRank()
        {
            GameEntry.UI.OpenUIForm(UIFormId.RankForm, null);
        }

        public void EnterSign()
        {
            GameEntry.UI.OpenUIForm(UIFormId.SignForm, this);
        }
        public void AddQQ()
        {
            GameEntry.PlatformCall.CallAndroid("JoinQQGroup", "YOUR_QQ_GROUP_KEY");
        }

        private void OnWebRequestSuccess(object sender, GameEventArgs e)
        {
            WebRequestSuccessEventArgs ne = (WebRequestSuccessEventArgs)e;
            // Replies to requests made by other forms are ignored.
            if (ne.UserData != this)
            {
                return;
            }
            JsonData res;
            // A return value of 0 means the data parsed, and showInfo fills in the name. Otherwise
            // the info is asked for again only when the menu opens next.
            if (NetHandle.parseApiData(ne.GetWebResponseBytes(), out res) == 0)
            {
                // An empty server nickname is replaced by a random one, and that name is also sent
                // to the server.
                string reg_nickStr = res["ModelObject"]["NickName"].ToString();
                if (reg_nickStr.Length == 0)
                {
                    reg_nickStr = Utils.RandomNickName();
                    NetHandle.ChangeUseInfo(nickName: reg_nickStr);
                }
                SettingUtility.SetNickName(reg_nickStr, false);
                SettingUtility.SetHeadId(Utils.ToInt(res["ModelObject"]["HeadId"]), false);
                // showInfo now finds the saved name, so it shows it and opens CreateForm, because
                // isFirstInstall is set.
                showInfo();
            }

        }
        private void OnWebRequestFailure(object sender, GameEventArgs e)
        {
            WebRequestFailureEventArgs ne = (WebRequestFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            Log.Warning("api request error=> '{0}'.", ne.ErrorMessage);
        }
    }
}
