/*
 * Base for the game's forms. A form can register a page with the data log when it opens, and any
 * close, through Close or otherwise, ends that page before the framework's own close logic runs.
 */
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 界面基类。
    /// </summary>
    public class UGuiForm : UIFormLogic
    {
        private PageId? m_AutoLogPageId;

        /// <summary>
        /// 关闭界面。
        /// </summary>
        /// <param name="ignoreFade">是否忽略淡出（这里没有淡出，立即关闭）。</param>
        public void Close(bool ignoreFade = false)
        {
            GameEntry.UI.CloseUIForm(UIForm);
        }

        /// <summary>
        /// 记录页面：现在开始，界面关闭时结束。
        /// </summary>
        protected void SetAutoLogPage(PageId pageId)
        {
            m_AutoLogPageId = pageId;
            DataLog.Instance.PageBegin(pageId);
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            if (m_AutoLogPageId.HasValue)
            {
                DataLog.Instance.PageEnd(m_AutoLogPageId.Value);
                // Cleared so that a later close without a new SetAutoLogPage sends no second
                // PageEnd for the same page.
                m_AutoLogPageId = null;
            }

            base.OnClose(isShutdown, userData);
        }
    }
}
