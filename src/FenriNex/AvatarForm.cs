/*
 * Builds an avatar picker of eight head icons. A movable check mark marks the chosen icon, and the
 * player can either switch to an unlocked avatar or collect pieces toward unlocking a locked one.
 * Awake creates the icons once, and OnOpen refreshes lock overlays from saved progress and
 * reselects the saved avatar. SelectItem, ChangeAvatar and PieceGet respond to clicks and share
 * selectAvatarId as the current choice. Saved progress for each avatar is read as an int array
 * where index 1 is the unlock flag and index 2 the piece count, and four pieces unlock an avatar.
 */
using System;
using GameFramework;
using GameFramework.Event;
using GameFramework.DataTable;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using LitJson;
using DG.Tweening;

namespace FenriNex
{
    public class AvatarForm : UGuiForm
    {
        [SerializeField]
        private GameObject lockHead_Prefab;
        [SerializeField]
        private Transform kgSelect;
        [SerializeField]
        private GameObject avatarIcon_Prefab;
        [SerializeField]
        private Transform nd_headList;
        [SerializeField]
        private Image img_avatar;
        [SerializeField]
        private Text txt_avatarName;
        [SerializeField]
        private GameObject[] btnArr;
        [SerializeField]
        private Transform btnPiece;

        /// <summary>
        /// Holds the icon transforms in avatar order, so avatar id n sits at index n - 1.
        /// </summary>
        private Transform[] headIconArr;
        private int selectAvatarId;
        /// <summary>
        /// Shows pieces collected out of the four needed, so a count of 2 renders as the
        /// highlighted 2 followed by /4.
        /// </summary>
        private const string pieceTextInit = "<color=#F6AA21>{0}</color>/4";
        private int avatarNum = 8;
        /// <summary>
        /// Local origin used after the check mark is reparented, so it sits at the centre of the
        /// chosen icon.
        /// </summary>
        private Vector3 gouPos = new Vector3(0f, 0f);
        
        void SetPieceText(Text txt, int num)
        {
            txt.text = Utility.Text.Format(pieceTextInit, num);
        }

        /// <summary>
        /// Runs once, so the icons are created a single time while OnOpen may run again on every
        /// reopen.
        /// </summary>
        private void Awake()
        {
            headIconArr = new Transform[avatarNum];
            for (int i = 0; i < avatarNum; i++)
            {
                // Declared inside the loop so each click handler captures its own 1-based id
                // rather than the final loop value.
                int aId = i + 1;
                GameObject go = GameObject.Instantiate(avatarIcon_Prefab, nd_headList);
                headIconArr[i] = go.transform;
                ResourceUtility.SetImage_Async(go.GetComponent<Image>(), AssetUtility.GetAvatarAsset(aId, true));
                go.name = string.Format("head{0}", aId);
                go.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    SelectItem(aId);
                });
            }
            //动态按钮icon
            DOTween.Sequence().Append(btnPiece.DOScale(1.2f, 1f).SetEase(Ease.Linear)).SetLoops(-1, LoopType.Yoyo);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            SetAutoLogPage(PageId.Avatar);
            //解锁状态&碎片数量
            for (int i = 1; i < avatarNum; i++)
            {
                // The loop starts from index 1, so avatar 1 never gets a lock overlay here, and
                // SelectItem likewise treats avatar 1 as always usable.
                int[] userAvatar = SettingUtility.GetUserAvatar(i + 1);
                if(userAvatar[1] == 0)
                {
                    //未解锁
                    Transform lockHead = headIconArr[i].Find("lockHead");
                    // An overlay added on an earlier open is reused, so reopening the form does
                    // not stack duplicates.
                    if (lockHead == null)
                    {
                        GameObject go = GameObject.Instantiate(lockHead_Prefab, headIconArr[i]);
                        go.name = "lockHead";
                        lockHead = go.transform;
                    }
                    var txt = lockHead.Find("num").GetComponent<Text>();
                    //进度条
                    SetPieceText(txt, userAvatar[2]);
                }
            }
            
            // Reselects the saved avatar so the check mark and buttons reflect stored state on
            // each open.
            selectAvatarId = SettingUtility.GetAvatarId();
            SelectItem(selectAvatarId);
        }

        /// <summary>
        /// Expects a 1-based id from 1 to avatarNum, since it indexes headIconArr with avatarId -
        /// 1.
        /// </summary>
        public void SelectItem(int avatarId)
        {
            //绿钩 & 信息
            Transform headAvatar = headIconArr[avatarId - 1];
            kgSelect.SetParent(headAvatar);
            kgSelect.localPosition = gouPos;
            selectAvatarId = avatarId;

            DRAvatar drAvatar = GameEntry.DataTable.GetAvatarCfg(avatarId);
            ResourceUtility.SetImage_Async(img_avatar, AssetUtility.GetUISpriteAsset(string.Format("avatar/avatar{0}", avatarId)));
            txt_avatarName.text = drAvatar.Name;

            bool isSelect;
            //btn
            if (avatarId == 1)
            {
                isSelect = true;
            }
            else
            {
                int[] userAvatar = SettingUtility.GetUserAvatar(avatarId);
                Text txt = btnArr[1].transform.Find("num").GetComponent<Text>();
                // An unlocked avatar shows the use button btnArr[0], while a locked one shows the
                // piece button btnArr[1] with its count updated.
                isSelect = userAvatar[1] == 1;
                //进度条
                SetPieceText(txt, userAvatar[2]);
            }
            // These two lines together keep exactly one of the two buttons visible.
            btnArr[isSelect ? 0 : 1].SetActive(true);
            btnArr[isSelect ? 1 : 0].SetActive(false);
        }


        /// <summary>
        /// Saves the avatar last passed to SelectItem and closes the form.
        /// </summary>
        public void ChangeAvatar()
        {
            SettingUtility.SetAvatarId(selectAvatarId);
            Close();
        }

        //获取碎片和解锁皮肤 btn
        public void PieceGet()
        {
            int aId = selectAvatarId;
            DRAvatar drAvatar = GameEntry.DataTable.GetAvatarCfg(aId);
            // Type 1 needs the current level above UnlockVal, so UnlockVal 5 blocks at level 5 and
            // allows at level 6; any type other than 1, 2 or 3 skips every check.
            if(drAvatar.UnlockType == 1)
            {
                if (SettingUtility.GetLevelCurrent() <= drAvatar.UnlockVal)
                {
                    Utils.ShowMsg(string.Format("不能解锁，需要通过第{0}关", drAvatar.UnlockVal), 1f);
                    return;
                }
            }
            else if(drAvatar.UnlockType == 2)
            {
                DateTime registerTime = SettingUtility.GetRegisterTime();
                DateTime now = DateTime.Now;
                now = now.Date; //去掉时分秒
                // Counts whole calendar days since registration with the time of day removed from
                // both dates; with UnlockVal 3, a player who registered two days ago has 2, which
                // is not below 2, so the piece is granted.
                if ((int)now.Subtract(registerTime.Date).TotalDays < drAvatar.UnlockVal - 1)
                {
                    Utils.ShowMsg(string.Format("不能解锁，需要第{0}天后解锁", drAvatar.UnlockVal), 1f);
                    return;
                }
            }
            else if(drAvatar.UnlockType == 3)
            {
                //邀请
                Utils.ShowMsg("点击关卡界面的送皮肤按钮获得", 1f);
                // Type 3 never grants a piece from this button.
                return;
            }
            
            // Each press that passes the gate adds one piece, and reaching four sets the unlock
            // flag and logs the unlock before the array is saved.
            int[] userAvatar = SettingUtility.GetUserAvatar(aId);
            userAvatar[2]++;
            if(userAvatar[2] >= 4)
            {
                userAvatar[1] = 1;
                DataLog.Instance.SkinUnlock(aId);
            }
            SettingUtility.SetUserAvatar(userAvatar);

            
            Transform head = headIconArr[aId - 1];
            Transform lockHead = head.Find("lockHead");
            // On unlock the overlay is destroyed and the buttons swapped; otherwise both the
            // overlay count and the button count are refreshed to the new total.
            if (userAvatar[1] == 1)
            {
                GameObject.Destroy(lockHead.gameObject);
                btnArr[0].SetActive(true);
                btnArr[1].SetActive(false);
                Utils.ShowMsg("恭喜您，成功解锁皮肤", 1f);
            }
            else
            {
                //进度条
                Text txt = lockHead.Find("num").GetComponent<Text>();
                SetPieceText(txt, userAvatar[2]);
                
                Text txt1 = btnArr[1].transform.Find("num").GetComponent<Text>();
                SetPieceText(txt1, userAvatar[2]);
                Utils.ShowMsg("成功获取1个碎片", 1f);
            }
        }
    }
}
