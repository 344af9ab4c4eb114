/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityGameFramework.Runtime;
using UnityEngine;
using UnityEngine.UI;
using GameFramework;
using GameFramework.Event;
namespace FenriNex
{
    public class LevelMapController:MonoBehaviour
    {
    }
}
