/*
 * Shows the victory result screen from a data_GameWinForm passed as userData. OnOpen pops in
 * starGet stars one after another, slides the description in after them, picks the Double or Extra
 * panel, and greys the bonus button when there is nothing to grant. StarDoubleGet adds starAppend
 * stars at most once per opening, and the other buttons close the form and change scene.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Procedure;
using GameFramework.Resource;
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace FenriNex
{
    public class GameWinForm : UGuiForm
    {
        /// <summary>
        /// starGet is the number of stars shown, checked against five "starGray (n)" children.
        /// starAppend is what StarDoubleGet grants, and a value of 0 or less means there is no
        /// bonus.
        /// </summary>
        public struct data_GameWinForm
        {
            public int starAppend { get; set; }
            public int starGet { get; set; }
        }


        [SerializeField]
        private Transform btnAdDouble;
        [SerializeField]
        private GameObject Double;
        [SerializeField]
        private GameObject Extra;
        [SerializeField]
        private Material imageGray;

        private data_GameWinForm m_Data;


        /// <summary>
        /// Reset in OnOpen, so the bonus can be claimed once each time the form is shown.
        /// </summary>
        private bool isDoubleGetDone;

        private void Awake()
        {
            // No target is set, so the pulse runs for the life of the form, and nothing here stops
            // it.
            DOTween.Sequence()
                .Append(btnAdDouble.DOScale(1.2f, 1f).SetEase(Ease.Linear))
                .SetLoops(-1, LoopType.Yoyo);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            SetAutoLogPage(PageId.GameResult);

            isDoubleGetDone = false;

            btnAdDouble.GetComponent<Image>().material = null;
            btnAdDouble.GetChild(0).GetComponent<RawImage>().material = null;
            btnAdDouble.GetChild(1).GetComponent<RawImage>().material = null;

            // Unboxes userData, so it must hold a data_GameWinForm; a null or other type throws
            // here.
            m_Data = (data_GameWinForm)userData;

            // Hides all five star fills before showing the earned ones.
            for (int i = 1; i <= 5; i++)
            {
                Utils.FindChild_ByLoop(transform, $"starGray ({i})").Find("star").gameObject.SetActive(false);
            }
            for (int i = 1, starNum = m_Data.starGet; i <= starNum; i++)
            {
                var starTrans = Utils.FindChild_ByLoop(transform, $"starGray ({i})").Find("star");
                starTrans.gameObject.SetActive(true);
                starTrans.localScale = new Vector3(0, 0, 0);
                // Staggers the pop-ins: star i waits i*0.15s, so three stars start at 0.15, 0.30
                // and 0.45s.
                starTrans.DOScale(1, 0.25f).SetEase(Ease.OutBack).SetDelay(i * 0.15f);
            }
            var descText = Utils.FindChild_ByLoop<Text>(transform, "starDesc");
            descText.text = $"关卡评价：{m_Data.starGet}颗星";
            // 左右摇摆效果
            descText.transform.Translate(new Vector3(Screen.width, 0));
            descText.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutBack).SetDelay(m_Data.starGet * 0.15f);

            // Extra is shown when starAppend is below starGet, and Double otherwise. With starGet
            // 3, a starAppend of 3 shows Double and a starAppend of 1 shows Extra.
            if (m_Data.starAppend < m_Data.starGet)
            {
                Double.SetActive(false);
                Extra.SetActive(true);
            }
            else
            {
                Double.SetActive(true);
                Extra.SetActive(false);
            }

            if (m_Data.starAppend <= 0)
            {
                btnAdDouble.GetComponent<Image>().material = imageGray;
                btnAdDouble.GetChild(0).GetComponent<RawImage>().material = imageGray;
                btnAdDouble.GetChild(1).GetComponent<RawImage>().material = imageGray;
            }
        }
        public void StarDoubleGet()
        {
            // The no-bonus case is checked before the already-claimed case, so a zero bonus always
            // shows the first message.
            if (m_Data.starAppend <= 0)
            {
                Utils.ShowMsg("未能超过上次成绩");
                return;
            }
            if (isDoubleGetDone)
            {
                Utils.ShowMsg("本次已领取过");
                return;
            }
            isDoubleGetDone = true;
            SettingUtility.AddUserStar(m_Data.starAppend, true);
            Utils.ShowMsg($"恭喜您额外获得{m_Data.starAppend}颗星");

            // Greys the button after a successful claim, matching how OnOpen greys it when there
            // is no bonus.
            btnAdDouble.GetComponent<Image>().material = imageGray;
            btnAdDouble.GetChild(0).GetComponent<RawImage>().material = imageGray;
            btnAdDouble.GetChild(1).GetComponent<RawImage>().material = imageGray;
        }


        public void FightAg()
        {
            Close(true);
            SettingUtility.ClearFuhuoData();
            Utils.ChangeScene(SceneId.Game);
        }

        public void FightNext()
        {
            Close(true);
            Utils.ChangeScene(SceneId.LevelMap);
        }
        public void EnterSkill()
        {
            Close(true); 
            Utils.ChangeScene(SceneId.Skill);
        }

    }
}
