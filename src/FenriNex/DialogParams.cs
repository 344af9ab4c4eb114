using System;

namespace FenriNex
{
    /// <summary>
    /// 对话框显示数据。
    /// </summary>
    public class DialogParams
    {
        /// <summary>
        /// 模式。
        /// </summary>
        public int Mode { get; set; }

        /// <summary>
        /// 标题。
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 消息内容。
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 确认按钮文本。
        /// </summary>
        public string ConfirmText { get; set; }

        /// <summary>
        /// 确认按钮回调。
        /// </summary>
        public Action<object> OnClickConfirm { get; set; }
    }
}
