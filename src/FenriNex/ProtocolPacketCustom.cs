using ProtoBuf;

namespace FenriNex
{
}
