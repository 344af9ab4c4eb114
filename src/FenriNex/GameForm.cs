/*
 * Runs the in-game HUD: OnOpen stores the form in the static Instance, resets the score, hides the
 * last-hit and tip nodes and sets up the level label, and gameplay code then calls in through
 * Instance to update hearts, score, skill slots and banners. Button handlers pass attacks and slot
 * clicks to Player.Instance, and pause, resume and exit to GameEntry.Base and GameController. Tips
 * and the last-hit counter share one slide-in banner, tracked by nodeTrans_TipsShowing and
 * isClearing_TipsSHowing. Spine banners hide themselves through Complete handlers that are
 * attached once per form. Skill icons load asynchronously, so their layout and tween steps run in
 * load callbacks.
 */
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using Spine;
using Spine.Unity;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    public class GameForm : UGuiForm
    {
        [SerializeField]
        private Transform hpGroup;
        /// <summary>
        /// Filled by ShowHPInfo with one heart slot per point of max HP. HPLess and HPAdd index it
        /// by HP count, so ShowHPInfo must run first and their indices must stay below hpMax.
        /// </summary>
        private Transform[] hpList;
        [SerializeField]
        private Text scoreValue;
        [SerializeField]
        private Transform LastHitNode;
        [SerializeField]
        private Text LastHitValue;
        [SerializeField]
        private RectTransform tipsBg;
        [SerializeField]
        private Text tips;
        /// <summary>
        /// The node now shown under the tip banner, or null when none is shown. TipsNodeShow hides
        /// the previous node before it takes this slot.
        /// </summary>
        private Transform nodeTrans_TipsShowing;
        /// <summary>
        /// Set while TipsNodeClear's slide-out runs, so repeated clears do nothing. TipsNodeShow
        /// resets it so that the new tip can be cleared.
        /// </summary>
        private bool isClearing_TipsSHowing;
        [SerializeField]
        private SkeletonGraphic warnAnim;
        [SerializeField]
        private SkeletonGraphic startAnim;
        [SerializeField]
        private SkeletonGraphic miss;
        [SerializeField]
        public Transform leftEffect;
        [SerializeField]
        public Transform rightEffect;
        [SerializeField]
        public Transform countDown;

        [SerializeField]
        public Image image;
        [SerializeField]
        public Sprite[] picture;
        [SerializeField]
        public GameObject[] guide;

        //技能名
        [SerializeField]
        public SkeletonGraphic SkillNameAnim;
        [SerializeField]
        public SkeletonGraphic BuffNameAnim;

        [SerializeField]
        private RectTransform[] SkillSlotArr;
        [SerializeField]
        public Image[] SkillIconArr;



        [SerializeField]
        public Text levelText;

        /// <summary>
        /// InitSkillSlot uses the iconJia sprite for unlocked slots and the iconAd sprite for
        /// locked ones; ClearSkillSlot and ClickSkillSlot also use iconJia.
        /// </summary>
        string assetPath_iconJia = AssetUtility.GetUISpriteAsset("game/iconJia");
        string assetPath_iconAd = AssetUtility.GetUISpriteAsset("game/iconAd");


        /// <summary>
        /// Found by name in OnOpen. Pause and Resume use it, so they need OnOpen to have run.
        /// </summary>
        private Transform transPause;

        /// <summary>
        /// Each flag makes sure its Complete handler is subscribed only once. Without the flags,
        /// every replay would add another handler to the same AnimationState.
        /// </summary>
        private bool flag_PlayStartAnim;
        private bool flag_PlayMissAnim;
        private bool flag_warnAnim;

        /// <summary>
        /// Set on every OnOpen and not cleared in this form. TipsNodeShow_LastHitNum also calls
        /// through it.
        /// </summary>
        public static GameForm Instance { get; private set; }


        protected override void OnOpen(object userData)
        {
            Log.Info("GameForm open");
            base.OnOpen(userData);
            Instance = this;
            // Writes the score text in the format that suits the current mode, since ChangeScore
            // checks the level itself.
            ChangeScore(0);
            LastHitNode.gameObject.SetActive(false);
            tipsBg.gameObject.SetActive(false);

            int lv = SettingUtility.GetLevelFighting();
            // A fighting level of -1 marks the endless mode, which is logged as its own page and
            // has no level label.
            SetAutoLogPage((lv == -1) ? PageId.SurivalGame : PageId.LevelGame);

            SettingUtility.SetGuideIndex(1);

            transPause = this.transform.Find("PauseWin");
            warnAnim.gameObject.SetActive(false);

            SkillNameAnim.gameObject.SetActive(false);
            BuffNameAnim.gameObject.SetActive(false);

            levelText.gameObject.SetActive(true);
            levelText.text = "第" + SettingUtility.GetLevelFighting() + "关";
            if (SettingUtility.GetLevelFighting()==-1)
            {
                levelText.gameObject.SetActive(false);
            }
        }


        public void AttackLeft()
        {
            // The bool picks the side: false attacks left and true attacks right.
            Player.Instance.Attack(false);
        }

        public void AttackRight()
        {
            Player.Instance.Attack(true);
        }

        public void InitSkillSlot()
        {
            // Handles exactly four slots, so SkillSlotUnlock and SkillIconArr each need at least
            // four entries.
            for (int i = 0; i < 4; i++) { 
                if (Player.Instance.SkillSlotUnlock[i])
                {
                    ResourceUtility.SetImage_Async(SkillIconArr[i], assetPath_iconJia);
                }
                else
                {
                    ResourceUtility.SetImage_Async(SkillIconArr[i], assetPath_iconAd);
                }
            }
        }

        public void ClearSkillSlot(int slotNO)
        {
            // The fade-out and the grow to 1.8 both take 0.5s. Only the scale tween's OnComplete
            // drives the icon swap, and once the new sprite loads, alpha returns to 1 over 0.1s
            // and scale snaps back to 1.
            SkillIconArr[slotNO].DOFade(0, 0.5f);
            SkillIconArr[slotNO].transform.DOScale(1.8f, 0.5f).OnComplete(() =>
            {
                ResourceUtility.SetImage_Async(SkillIconArr[slotNO], assetPath_iconJia, (Image img) =>
                {
                    SkillIconArr[slotNO].DOFade(1, 0.1f);
                    SkillIconArr[slotNO].transform.localScale = Vector3.one;
                });
            });
        }

        public void ClickSkillSlot(int slotNO)
        {
            // Slot clicks are ignored while GameController's isDanTiao flag is set.
            if (GameController.Instance.isDanTiao)
                return;
            // The first click on a locked slot only unlocks it, both in saved settings and on
            // Player, and uses no skill. Later clicks use a skill only when the equipped id is
            // above 0; a value of 0 or less does nothing.
            if (!Player.Instance.SkillSlotUnlock[slotNO])
            {
                SettingUtility.UnlockSkillSlot(slotNO);
                Player.Instance.SkillSlotUnlock[slotNO] = true;
                ResourceUtility.SetImage_Async(SkillIconArr[slotNO], assetPath_iconJia);
                Utils.ShowMsg("技能槽解锁成功");
            }
            else
            {
                if (Player.Instance.SkillSlotEquip[slotNO] > 0)
                {
                    GameEntry.Sound.PlaySound(1006);
                    Player.Instance.UseSlotSkill(slotNO);
                }
            }
        }

        public void ShowSkillName(int skillId)
        {
            SkillNameAnim.gameObject.SetActive(true);
            // The animation name is built from the id, so skill 3 plays "skill3", and that
            // animation must exist in the skeleton. It plays once, and nothing here hides the
            // object again.
            SkillNameAnim.AnimationState.SetAnimation(0, string.Format("skill{0}", skillId), false);
        }
        public void ShowBuffName(int buffId)
        {
            BuffNameAnim.gameObject.SetActive(true);
            BuffNameAnim.AnimationState.SetAnimation(0, string.Format("buffer{0}", buffId), false);
        }

        public void SkillFlyToSlot(int skillId, int slotNO, Vector3 fallPos)
        {
            // Stops any fade or scale tween still running on this slot, such as one from
            // ClearSkillSlot, so it cannot work against the reset done after the load.
            SkillIconArr[slotNO].DOKill();
            SkillIconArr[slotNO].transform.DOKill();

            string uiIconPath = AssetUtility.GetUISpriteAsset(string.Format("icon/skill/skill{0}_icon", skillId));
            ResourceUtility.SetImage_Async(SkillIconArr[slotNO], uiIconPath, (Image img) =>
            {
                // Restores full alpha and keeps the RGB, because an earlier fade may have left the
                // icon transparent.
                SkillIconArr[slotNO].color = new Color(SkillIconArr[slotNO].color.r, SkillIconArr[slotNO].color.g, SkillIconArr[slotNO].color.b, 1);
                SkillIconArr[slotNO].transform.localScale = Vector3.one;
                img.rectTransform.sizeDelta = new Vector2(72, 72);

                // Converts the world drop point to screen space and then into the slot's local
                // space. The null camera is the form used for an overlay canvas. The icon starts
                // there and moves to the slot centre (local zero) over 0.5s, so it seems to fly
                // in.
                Vector3 fallPos_screen = Camera.main.WorldToScreenPoint(fallPos);
                Vector2 mylocalpos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(SkillSlotArr[slotNO], fallPos_screen, null, out mylocalpos);
                img.transform.localPosition = mylocalpos;
                img.transform.DOLocalMove(Vector3.zero, 0.5f);
            });
        }

        public void Pause()
        {
            // Pauses the framework first, then shows the window with each forbit marker matching
            // the current mute or shake setting.
            GameEntry.Base.PauseGame();
            transPause.gameObject.SetActive(true);
            bool isMusicMute = GameEntry.Sound.IsMuted("Music");
            bool isSoundMute = GameEntry.Sound.IsMuted("Sound");

            bool isShakeForbit = GameEntry.Setting.GetBool("ShakeForbit", false);
            transPause.Find("btnMusic").Find("forbit").gameObject.SetActive(isMusicMute);
            transPause.Find("btnSound").Find("forbit").gameObject.SetActive(isSoundMute);
            transPause.Find("btnShake").Find("forbit").gameObject.SetActive(isShakeForbit);

            // Matched by PageEnd in Resume or in ExitGame.
            DataLog.Instance.PageBegin(PageId.GamePause);
        }

        public void Resume()
        {
            // Guarded so the framework is not resumed, nor the pause page ended, when it is not
            // paused, since OnResume calls this whenever the form comes back.
            if (GameEntry.Base.IsGamePaused)
            {
                GameEntry.Base.ResumeGame();
                DataLog.Instance.PageEnd(PageId.GamePause);
            }
            transPause.gameObject.SetActive(false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Resume();
        }

        public void ToggleMusic(GameObject goForbit)
        {
            // Reads the current state and flips it, and the marker follows the new state: it is
            // shown when muted. A null goForbit only skips the marker.
            bool isMusicMute = GameEntry.Sound.IsMuted("Music");
            GameEntry.Sound.Mute("Music", !isMusicMute);
            if (goForbit != null)
            {
                goForbit.SetActive(!isMusicMute);
            }
        }
        
        public void ToggleSound(GameObject goForbit)
        {
            bool isSoundMute = GameEntry.Sound.IsMuted("Sound");
            GameEntry.Sound.Mute("Sound", !isSoundMute);
            if (goForbit != null)
            {
                goForbit.SetActive(!isSoundMute);
            }
        }

        public void ToggleShake(GameObject goForbit)
        {
            bool isShakeForbit = GameEntry.Setting.GetBool("ShakeForbit", false);
            GameEntry.Setting.SetBool("ShakeForbit", !isShakeForbit);
            // Unlike the mute toggles, the shake setting is saved at once.
            GameEntry.Setting.Save();
            if (goForbit != null)
            {
                goForbit.SetActive(!isShakeForbit);
            }
        }

        public void ExitGame()
        {
            // Ends the pause page when leaving from a paused state, because Resume will not run on
            // this path.
            if (GameEntry.Base.IsGamePaused)
                DataLog.Instance.PageEnd(PageId.GamePause);
            GameController.Instance.ExitFight();
        }

        public void ShowHPInfo(int hp , int hpMax)
        {
            hpList = new Transform[hpMax];
            // The first slot is spawned before the loop so its width can be measured (plus 4 units
            // of spacing), and it is then reused as index 0.
            UIItemBase slot = GameEntry.UIObjectPool.SpawnHPSlot(hpGroup);
            float width = slot.GetComponent<RectTransform>().rect.width + 4;
            //确定第一格的位置
            float first = 0;
            // Centres the row on zero. With width 40 and hpMax 5, the integer hpMax/2 is 2 and
            // first is -80, giving slots at -80, -40, 0, 40 and 80. With hpMax 4, first is -(2 -
            // 0.5)*40 = -60, giving -60, -20, 20 and 60.
            if (hpMax % 2 == 1)
            {
                first = -hpMax / 2 * width;
            }
            else
            {
                first = -(hpMax / 2 - 0.5f )* width;
            }
            for (int i = 0; i < hpMax; i++)
            {
                Vector3 pos = new Vector3(first + i * width, 0f);
                if (i > 0)
                {
                    slot = GameEntry.UIObjectPool.SpawnHPSlot(hpGroup);
                }
                slot.GetComponent<RectTransform>().localPosition = pos;
                hpList[i] = slot.transform;

                // Slots from index hp upward are empty hearts, so their icon is hidden.
                if (i >= hp)
                    hpList[i].Find("hpIcon").gameObject.SetActive(false);
            }
        }

        public void HPLess(int hpAfter)
        {
            // hpAfter is the new HP, which is also the index of the heart being lost: going from 3
            // to 2 hides hpList[2]. DOKill(true) first completes any running tween, so a grow
            // still running from HPAdd snaps to its end.
            Transform hpTrans = hpList[hpAfter].Find("hpIcon");
            hpTrans.DOKill(true);
            var tween = hpTrans.DOScale(0 , 0.5f).SetEase(Ease.InBack,4f);
            tween.OnComplete(() =>
            {
                hpTrans.gameObject.SetActive(false);
            });
        }

        public void HPAdd(int hpNow, int hpAfter)
        {
            // Restores indices hpNow through hpAfter-1, so going from 2 to 4 brings back hearts 2
            // and 3. An icon left at scale 0 by HPLess grows back from 0.
            for(int i = hpNow;i< hpAfter; i++)
            {
                Transform hpTrans = hpList[i].Find("hpIcon");
                hpTrans.DOKill(true);
                hpTrans.gameObject.SetActive(true);
                hpTrans.DOScale(1, 0.5f).SetEase(Ease.OutBack, 4f);
            }           
        }

        public void ChangeScore(int score)
        {
            // Uses the kill-count format by default, and endless mode (-1) overwrites it with the
            // score format.
            scoreValue.text = score.ToString() + "击杀";
            if (SettingUtility.GetLevelFighting()==-1)
            {
                scoreValue.text = "得分：" + score;
            }
        }

        public void PlayStartAnim()
        {
            startAnim.gameObject.SetActive(true);
            startAnim.AnimationState.SetAnimation(0, "start", false);
            // Each call restarts "start" as a one-shot animation. The handler hides the object
            // when a non-looping track finishes.
            if(!flag_PlayStartAnim)
            {
                flag_PlayStartAnim = true;
                startAnim.AnimationState.Complete += delegate (TrackEntry trackEntry)
                {
                    if(!trackEntry.Loop)
                        startAnim.gameObject.SetActive(false);
                };
            }
        }

        public void PlayMiss()
        {
            miss.gameObject.SetActive(true);
            miss.AnimationState.SetAnimation(0, "shijiweidao", false);
            if (!flag_PlayMissAnim)
            {
                flag_PlayMissAnim = true;
                miss.AnimationState.Complete += delegate (TrackEntry trackEntry)
                {
                    if (!trackEntry.Loop)
                        miss.gameObject.SetActive(false);
                };
            }
        }

        public void TipsShow(string msg, float lastTime = 1)
        {
            tips.text = msg;
            TipsNodeShow(tips.transform, lastTime);
        }

        public void TipsNodeShow(Transform nodeTransform, float lastTime = 1)
        {
            // Cleared so a clear left over from an earlier tip cannot block the clear of this one.
            isClearing_TipsSHowing = false;

            if (nodeTrans_TipsShowing != null)
            {
                nodeTrans_TipsShowing.DOKill(false);
                nodeTrans_TipsShowing.gameObject.SetActive(false);
            }
            //杀死相同脚本资源的所有动作，必须杀死，防止动作脚本被占用
            nodeTransform.DOKill(false);
            nodeTrans_TipsShowing = nodeTransform;

            tipsBg.gameObject.SetActive(true);

            // Kills any slide-out from TipsNodeClear without completing it, so its callback cannot
            // hide the banner just shown. The banner then starts at x -500 and slides to 0 over
            // 0.08s.
            tipsBg.DOKill(false);
            tipsBg.localPosition = new Vector3(-500f, tipsBg.localPosition.y);
            tipsBg.DOLocalMoveX(0f, 0.08f);

            // After 0.03s the node appears at y 334 and drops to 284 over 0.05s.
            Utils.DelayAction_ByTweener(nodeTrans_TipsShowing, 0.03f, delegate ()
            {
                nodeTrans_TipsShowing.gameObject.SetActive(true);
                nodeTrans_TipsShowing.localPosition = new Vector3(0f, 334);
                nodeTrans_TipsShowing.DOLocalMoveY(284f, 0.05f);
            });
            // A lastTime of 0 or less keeps the tip up until TipsNodeClear is called; the last-hit
            // counter uses 0.
            if (lastTime > 0)
            {
                Utils.DelayAction_ByTweener(tipsBg, lastTime, delegate ()
                {
                    TipsNodeClear();
                });
            }
        }

        public void TipsNodeClear()
        {
            if (isClearing_TipsSHowing)
                return;
            isClearing_TipsSHowing = true;
            if (tipsBg.gameObject.activeSelf)
            {
                // The banner slides out to x 500 over 0.08s, and then everything is hidden and the
                // tracking state is reset.
                tipsBg.DOLocalMoveX(500f, 0.08f).OnComplete(delegate ()
                {
                    tipsBg.gameObject.SetActive(false);
                    nodeTrans_TipsShowing.gameObject.SetActive(false);
                    nodeTrans_TipsShowing = null;
                    isClearing_TipsSHowing = false;
                });
            }
            if (nodeTrans_TipsShowing != null && nodeTrans_TipsShowing.gameObject.activeSelf)
            {
                // The node slides back up to 334 at the same time. The null check covers the case
                // where the banner's callback has already cleared the field.
                nodeTrans_TipsShowing.DOLocalMoveY(334f, 0.05f).OnComplete(delegate ()
                {
                    if (nodeTrans_TipsShowing != null)
                        nodeTrans_TipsShowing.gameObject.SetActive(false);
                });
            }
        }


        public void TipsNodeShow_LastHitNum(int lastHit)
        {
            // Opens the banner only when it is hidden, so a run of hits updates the number in
            // place without replaying the slide-in.
            if (!LastHitNode.gameObject.activeSelf)
                Instance.TipsNodeShow(LastHitNode, 0);

            LastHitValue.text = lastHit.ToString();
            // Pulses the number from 1 to 1.2 in 0.1s and back to 1 in 0.1s.
            DOTween.Sequence()
                .Append(LastHitValue.transform.DOScale(1.2f,0.1f).SetEase(Ease.OutExpo))
                .Append(LastHitValue.transform.DOScale(1f, 0.1f).SetEase(Ease.InExpo));
        }


        public void PlayEffect_DantiaoStart()
        {
            Utils.FindChild_ByLoop(transform, "UIInfo").gameObject.SetActive(false);
            // Compares the screen's width/height ratio with 0.563 and stretches the axis where the
            // screen is relatively larger. At 1440x1920 the ratio is 0.75, so x scales to
            // 0.75/0.563, about 1.33. At 1080x1920 the ratio is 0.5625, so y scales to about
            // 1.0009. An exact match keeps whatever scale was set before.
            const float screenWH = 0.563f;
            float my_ScreenWH = 1f * Screen.width / Screen.height;

            if (my_ScreenWH > screenWH)
            {
                warnAnim.transform.localScale = new Vector3(my_ScreenWH / screenWH, 1);
            }
            else if(my_ScreenWH < screenWH)
            {
                warnAnim.transform.localScale = new Vector3(1, screenWH / my_ScreenWH);
            }

            warnAnim.gameObject.SetActive(true);
            // Plays the intro once and then queues the idle loop behind it on the same track.
            warnAnim.AnimationState.SetAnimation(0, "1_in", false);
            warnAnim.AnimationState.AddAnimation(0, "2_idle", true, 0);
        }
        public void PlayEffect_DantiaoEnd()
        {
            Utils.FindChild_ByLoop(transform, "UIInfo").gameObject.SetActive(true);
            // The idle track loops, so the handler matches the "3_end" animation by name and not
            // by its loop flag.
            warnAnim.AnimationState.SetAnimation(0, "3_end", false);
            if (!flag_warnAnim)
            {
                flag_warnAnim = true;
                warnAnim.AnimationState.Complete += delegate (TrackEntry trackEntry)
                {
                    if (trackEntry.Animation.Name == "3_end")
                        warnAnim.gameObject.SetActive(false);
                };
            }
        }

        public void ShowSkillUp()
        {

        }
        
    }
}
