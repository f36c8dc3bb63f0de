

/*
 * The first stage for raw driver data: it checks the custom header's length field, then routes the
 * packet by its driver data type. Connect and listen notices go to ConnectOrListen, and outgoing
 * packets go to Filter once VerifyManager accepts the IP packet inside them. Received packets,
 * unknown types and packets that fail any check end processing.
 */
using System;


namespace IPLib
{
    public class RawDataClassificationService : EventLoopServiceBase
    {

        protected override EventLoopLevel Level
        {
            get
            {
                return EventLoopLevel.Normal;
            }
        }

        protected override EventLoopType Type
        {
            get
            {
                return EventLoopType.RawDataClassification;
            }
        }

        protected override string Name
        {
            get
            {
                return "原始数据分类";
            }
        }

        public override bool DoWork(EventLoopData e)
        {
            if (!LegalVerification(e))
            {
                e.Type = EventLoopType.End;
                return false;
            }

            switch (e.PacketType)
            {
                case CONSTANTS.DRIVER.DATA_TYPE.CONNECT:
                    e.Type = EventLoopType.ConnectOrListen;
                    break;
                case CONSTANTS.DRIVER.DATA_TYPE.LISTEN:
                    e.Type = EventLoopType.ConnectOrListen;
                    break;
                case CONSTANTS.DRIVER.DATA_TYPE.SENDPACKET:
                    // Validates only the IP packet region given by IPStartingOffset and
                    // IPPacketLength, not the whole buffer.
                    if (!VerifyManager.IpPacket(e.Buff, e.IPStartingOffset, e.IPPacketLength))
                    {
                        e.Log.Add("非法IP数据包");
                        e.Type = EventLoopType.End;
                    }
                    else
                    {
                        e.Type = EventLoopType.Filter;
                    }
                    break;
                case CONSTANTS.DRIVER.DATA_TYPE.RECVPACKET:
                    e.Type = EventLoopType.End;
                    break;
                default:
                    e.Log.Add(string.Format("未知数据类型 {0}", e.PacketType));
                    e.Type = EventLoopType.End;
                    break;
            }

            // Returns false on every path; the next stage is carried in e.Type.
            return false;
        }

        public bool LegalVerification(EventLoopData e)
        {
            // A buffer shorter than the header cannot hold the length field.
            if (e.Buff.Length < CONSTANTS.HEADER_LENGTH.USER_PACKET)
            {
                e.Log.Add("源数据长度小于自定义包头长度");
                return false;
            }

            // The first four bytes, read with the false byte-order flag, give the payload length.
            // Header plus payload must equal the buffer exactly: with header length H and a field
            // value of 100, only a buffer of H+100 bytes passes.
            uint headerLength = Algorithm.Bytes.Read.U32(e.Buff, 0, false);
            if (headerLength + CONSTANTS.HEADER_LENGTH.USER_PACKET != e.Buff.LongLength)
            {
                e.Log.Add("源数据长度不等于获取到的数据长度");
                return false;
            }
            return true;
        }
    }
}
