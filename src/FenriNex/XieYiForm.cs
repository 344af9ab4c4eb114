/*
 * Fills the agreement form from localization. userData is formatted into the keys, so 1 reads
 * "XieYi1Title" and "XieYi1Content".
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenriNex
{
    /// <summary>
    /// 协议界面：userData 为 1 时显示隐私政策，为 2 时显示用户协议，标题和正文取自字典。
    /// </summary>
    public class XieYiForm : UGuiForm
    {
        [SerializeField] private Text title = null;
        [SerializeField] private Text content = null;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            title.text = GameEntry.Localization.GetString(string.Format("XieYi{0}Title", userData));
            content.text = GameEntry.Localization.GetString(string.Format("XieYi{0}Content", userData));
        }
    }
}
