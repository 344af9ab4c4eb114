namespace FenriNex
{
    /// <summary>
    /// 网络消息包头基类。
    /// </summary>
    public abstract class PacketHeaderBase
    {
        /// <summary>
        /// 消息包类型。
        /// </summary>
        public abstract PacketType PacketType { get; }
    }
}
