using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;//这个命名空间一定要引入

namespace FenriNex
{
    /// <summary>
    /// 信息引导界面。
    /// </summary>
    public class MsgInfoGuideForm : UGuiForm
    {
        private void Awake()
        {
            // Any link other than "yhxy" opens the privacy agreement.
            GetComponentInChildren<HyperlinkText>().onHrefClick.AddListener((hrefName) =>
            {
                if (hrefName == "yhxy")
                {
                    EnterYongHuXY();
                }
                else
                {
                    EnterYinSiXY();
                }
            });
        }
        public void EnterYinSiXY()
        {
            // Both documents use XieYiForm; the userData here and in EnterYongHuXY selects
            // which one opens.
            GameEntry.UI.OpenUIForm(UIFormId.XieYiForm, 1);
        }
        public void EnterYongHuXY()
        {
            GameEntry.UI.OpenUIForm(UIFormId.XieYiForm, 2);
        }
    }
}
