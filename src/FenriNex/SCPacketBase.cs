/*
 * Gives packets derived from it the PacketType ServerToClient.
 */
namespace FenriNex
{
    /// <summary>
    /// 服务器发往客户端的消息包基类。
    /// </summary>
    public abstract class SCPacketBase : PacketBase
    {
        public override PacketType PacketType
        {
            get
            {
                return PacketType.ServerToClient;
            }
        }
    }
}
