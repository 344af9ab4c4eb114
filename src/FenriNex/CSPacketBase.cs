/*
 * Marks client-to-server traffic: both the abstract packet base and the sealed packet header
 * report PacketType.ClientToServer from their overridden property.
 */
namespace FenriNex
{
    public abstract class CSPacketBase : PacketBase
    {
        public override PacketType PacketType
        {
            get
            {
                return PacketType.ClientToServer;
            }
        }
    }
    public sealed class CSPacketHeader : PacketHeaderBase
    {
        public override PacketType PacketType
        {
            get
            {
                return PacketType.ClientToServer;
            }
        }
    }
}
