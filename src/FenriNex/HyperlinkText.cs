using UnityEngine.Events;
using UnityEngine.UI;

namespace FenriNex
{
    /// <summary>
    /// 带超链接的文本。
    /// </summary>
    public class HyperlinkText : Text
    {
        /// <summary>
        /// 点击超链接时触发，参数为链接名。
        /// </summary>
        public UnityEvent<string> onHrefClick = new UnityEvent<string>();
    }
}
