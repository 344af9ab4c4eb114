/*
 * Shows a dialog whose title, message and confirm label come from a DialogParams passed as the
 * open user data, and runs that object's confirm callback after the form closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenriNex
{
    /// <summary>
    /// 对话框界面。
    /// </summary>
    public class DialogForm : UGuiForm
    {
        [SerializeField] private Text m_TitleText = null;
        [SerializeField] private Text m_MessageText = null;
        [SerializeField] private Text m_ConfirmText = null;

        private DialogParams m_DialogParams;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // userData must be a DialogParams. Any other value leaves this null, and the next line
            // then throws.
            m_DialogParams = userData as DialogParams;

            m_TitleText.text = m_DialogParams.Title;
            m_MessageText.text = m_DialogParams.Message;
            // A null or empty ConfirmText keeps whatever label the button already shows.
            if (!string.IsNullOrEmpty(m_DialogParams.ConfirmText))
            {
                m_ConfirmText.text = m_DialogParams.ConfirmText;
            }
        }

        /// <summary>
        /// 点击确认按钮。
        /// </summary>
        public void OnConfirmButtonClick()
        {
            // Close runs before the callback, so the callback sees this form already closed; the
            // local keeps the params at hand across that call.
            DialogParams dialogParams = m_DialogParams;
            Close();
            if (dialogParams.OnClickConfirm != null)
            {
                dialogParams.OnClickConfirm(null);
            }
        }
    }
}
