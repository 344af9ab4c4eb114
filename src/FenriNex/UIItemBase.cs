using UnityEngine;

namespace FenriNex
{
    /// <summary>
    /// 界面小物件基类。
    /// </summary>
    public class UIItemBase : MonoBehaviour
    {
    }
}
