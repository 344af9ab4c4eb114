/*
 * Byte-sized packet direction: undefined, client to server, or server to client.
 */
namespace FenriNex
{
	public enum PacketType : byte
	{
		Undefined = 0,
		ClientToServer = 1,
		ServerToClient = 2,
	}
}
