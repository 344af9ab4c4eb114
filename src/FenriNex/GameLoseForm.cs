/*
 * Shows the defeat result screen. OnOpen logs the result page, fades the star description in while
 * it drops 50 units, and resets the revive button, greying it if SettingUtility reports revive
 * already used. Fuhuo hands control to GameController.State2Fuhuo unless revive was used; Back and
 * EnterSkill close the form and change scene.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace FenriNex
{
    public class GameLoseForm : UGuiForm
    {
        [SerializeField]
        private Transform btnFuhuo;
        [SerializeField]
        private Material imageGray;

        /// <summary>
        /// The button pulse is built once in Awake and loops forever (-1 loops, yo-yo between the
        /// base scale and 1.2); the sequence targets the button, so Fuhuo's DOKill stops it.
        /// </summary>
        private void Awake()
        {
            DOTween.Sequence()
                .Append(btnFuhuo.DOScale(1.2f, 1f).SetEase(Ease.Linear))
                .SetLoops(-1,LoopType.Yoyo).SetTarget(btnFuhuo);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            SetAutoLogPage(PageId.GameResult);

            // The colour and materials are reset on every open, because the form may be reopened
            // with a different revive state.
            btnFuhuo.GetComponent<Image>().color = Color.white;

            var descText = Utils.FindChild_ByLoop<Text>(transform, "starDesc");
            descText.text = "关卡评价：0颗星";
            // 下落效果
            float descY = descText.transform.position.y;
            descText.transform.Translate(new Vector3(0, 50));
            descText.transform.DOMoveY(descY, 2f);
            descText.color = new Color(descText.color.r, descText.color.g, descText.color.b, 0);
            descText.DOFade(1, 2f);

            //按钮重置
            btnFuhuo.GetComponent<Image>().material = null;
            btnFuhuo.GetChild(0).GetComponent<RawImage>().material = null;
            if (SettingUtility.IsFuhuoUsed())
            {
                btnFuhuo.GetComponent<Image>().material = imageGray;
                btnFuhuo.GetChild(0).GetComponent<RawImage>().material = imageGray;
            }
        }

        public void Fuhuo()
        {
            btnFuhuo.DOKill();
            // When revive was already used, only a message is shown and the form stays open.
            if (SettingUtility.IsFuhuoUsed())
            {
                Utils.ShowMsg("复活全场只能使用一次，无法继续使用了");
                return;
            }
            Close(true);
            GameController.Instance.State2Fuhuo();
        }

        public void Back()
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
