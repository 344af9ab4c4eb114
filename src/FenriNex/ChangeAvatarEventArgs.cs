/*
 * Payload-free event args raised when the player's appearance changes; handlers match the event by
 * EventId, which Id returns.
 */
using GameFramework.Event;
using UnityEngine;

namespace FenriNex
{
    /// <summary>
    /// 玩家改变外形事件。
    /// </summary>
    public class ChangeAvatarEventArgs : GameEventArgs
    {
        /// <summary>
        /// 离散事件编号。
        /// </summary>
        public static readonly int EventId = typeof(ChangeAvatarEventArgs).GetHashCode();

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

        /// <summary>
        /// There is nothing to reset because the class holds no fields.
        /// </summary>
        public override void Clear()
        {

        }
    }
}
