/*
 * Wraps one Android Java object, created when the component wakes, and forwards calls to its
 * methods by name.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 调用设备平台（安卓）的接口。
    /// </summary>
    public class PlatformCall : GameFrameworkComponent
    {
        private AndroidJavaObject m_Bridge;

        protected override void Awake()
        {
            base.Awake();
            m_Bridge = new AndroidJavaObject("com.fenrinex.PlatformCall");
        }

        /// <summary>
        /// 调用安卓方法。
        /// </summary>
        public void CallAndroid(string methodName, string arg)
        {
            m_Bridge.Call(methodName, arg);
        }

        /// <summary>
        /// 手机震动。
        /// </summary>
        /// <param name="seconds">震动时长（秒）。</param>
        public void PhoneVibrate(float seconds)
        {
            // Seconds become whole milliseconds for the Java side, truncated toward zero: 0.25
            // gives 250, and 0.0005 gives 0.
            m_Bridge.Call("PhoneVibrate", (long)(seconds * 1000));
        }
    }
}
