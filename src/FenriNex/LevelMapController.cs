using UnityGameFramework.Runtime;
using UAObjects;
using UnityEngine;
using UnityEngine.UI;
using GameFramework;
using GameFramework.Event;
using GameFramework.Localization;
using UGFExtensions;
using UGFExtensions.UI;
namespace FenriNex
{
    /// <summary>
    /// An empty component, which does nothing beyond being attached.
    /// </summary>
    public class LevelMapController:MonoBehaviour
    {
    }
}
