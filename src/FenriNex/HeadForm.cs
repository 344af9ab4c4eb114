/*
 * Builds the avatar choices once, marks the saved avatar when the form opens, and stores the
 * chosen avatar only on confirmation. Awake creates one button per avatar and names them head1 to
 * head6, so that OnOpen can find the saved avatar by name. Clicking a button moves the single
 * check mark under that button through SelectItem and remembers the id. ChangeHead writes that id
 * to settings and closes the form, and leaving any other way keeps the stored avatar.
 */
using UnityEngine;
using UnityGameFramework.Runtime;
using UnityEngine.UI;
using DG.Tweening;

namespace FenriNex
{
    /// <summary>
    /// 更换头像选择界面。
    /// </summary>
    public class HeadForm : UGuiForm
    {
        [SerializeField] private Transform gouTrans = null;
        [SerializeField] private GameObject head_Prefab = null;
        [SerializeField] private Transform nd_headList = null;

        private int selectHeadId = 0;
        /// <summary>
        /// Avatar ids run from 1 to this value, so 6 gives head1 to head6.
        /// </summary>
        private int avatarNum = 6;
        /// <summary>
        /// Local offset of the mark inside its button. It is set again after every SetParent,
        /// because reparenting keeps the world position.
        /// </summary>
        Vector3 gouPos = new Vector3(54, -44.4f);
        private void Awake()
        {
            for (int i = 0; i < avatarNum; i++)
            {
                // Declared inside the loop so that each click closure keeps its own id instead of
                // sharing i.
                int headId = i + 1;
                GameObject head = Instantiate(head_Prefab, nd_headList);
                ResourceUtility.SetImage_Async(head.GetComponent<Image>(), AssetUtility.GetHeadAsset(headId), null);
                head.name = string.Format("head{0}", headId);
                head.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SelectItem(head.transform, headId);
                });
            }
        }
        /// <summary>
        /// 界面打开时被调用。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            SetAutoLogPage(PageId.Head);
            selectHeadId = SettingUtility.GetHeadId();
            string headName = string.Format("head{0}", selectHeadId);
            Transform headTrans = nd_headList.Find(headName);
            // If no button matches the stored id, the mark keeps its previous parent and
            // visibility.
            if (headTrans != null)
            {
                gouTrans.gameObject.SetActive(true);
                gouTrans.SetParent(headTrans);
                gouTrans.localPosition = gouPos;
            }
        }

        public void SelectItem(Transform parentTrans, int headId)
        {
            gouTrans.SetParent(parentTrans);
            gouTrans.localPosition = gouPos;
            selectHeadId = headId;
        }
        public void ChangeHead()
        {
            SettingUtility.SetHeadId(selectHeadId);
            Close();
        }
    }
}
