/*
 * Defines the heartbeat packet pair serialized with protobuf-net: CSHeartBeat derives from
 * CSPacketBase with Id 1, and SCHeartBeat derives from SCPacketBase with Id 2. Neither carries
 * fields, so Clear has nothing to reset.
 */
using System;
using ProtoBuf;

namespace FenriNex
{
    [Serializable]
    [ProtoContract(Name = "CSHeartBeat")]
    public class CSHeartBeat : CSPacketBase
    {
        public CSHeartBeat()
        {
        }

        public override int Id
        {
            get
            {
                return 1;
            }
        }

        public override void Clear()
        {
        }
    }
    [Serializable]
    [ProtoContract(Name = "SCHeartBeat")]
    public class SCHeartBeat : SCPacketBase
    {
        public SCHeartBeat()
        {
        }

        public override int Id
        {
            get
            {
                return 2;
            }
        }

        public override void Clear()
        {
        }
    }
}
