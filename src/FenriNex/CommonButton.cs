using UnityEngine.UI;

namespace FenriNex
{
    /// <summary>
    /// 通用按钮。
    /// </summary>
    public class CommonButton : Button
    {
    }
}
