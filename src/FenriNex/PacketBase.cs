using GameFramework;

namespace FenriNex
{
    /// <summary>
    /// 网络消息包基类。
    /// </summary>
    public abstract class PacketBase : BaseEventArgs
    {
        /// <summary>
        /// 消息包类型。
        /// </summary>
        public abstract PacketType PacketType { get; }
    }
}
