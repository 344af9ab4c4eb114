/*
 * Payload-free event for starting a guide, created through the reference pool and identified by
 * EventId.
 */
using GameFramework.Event;
using UnityEngine;

namespace FenriNex
{
    /// <summary>
    /// 开始引导事件。
    /// </summary>
    public class StartGuideEventArgs : GameEventArgs
    {
        /// <summary>
        /// 离散事件编号。
        /// </summary>
        public static readonly int EventId = typeof(StartGuideEventArgs).GetHashCode();

        /// <summary>
        /// 离散事件编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public override void Clear()
        {

        }


        public static StartGuideEventArgs Create()
        {
            // Acquire may hand back a released instance; Clear has nothing to reset because the
            // class has no fields.
            return GameFramework.ReferencePool.Acquire<StartGuideEventArgs>();
        }
    }
}
