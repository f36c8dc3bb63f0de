/*
 * First stage for packets read from the tunnel servers. It decrypts and length-checks the frame,
 * sends heartbeat replies to ServerHeartbeat, drops redundant copies and validates the inner IP
 * packet. It then rebuilds the buffer with room for the driver header and fills in the quintet.
 * Traffic totals are added per tunnel; DNS replies go on to DnsUpdate and everything else goes to
 * ReorganizePackets. The duplicate table is per-instance state kept across calls.
 */
using System;
using static IPLib.Algorithm;

namespace IPLib
{
    /// <summary>
    /// One remembered packet per slot: its mark, its buffer length and how many times it has
    /// arrived.
    /// </summary>
    public class MultipleRedundancy
    {
        public uint Value = 0;
        public int Len;
        public int Times;
    }

    public class ReceiveFromServerService : EventLoopServiceBase
    {
        /// <summary>
        /// Row 0 is the game tunnel and row 1 the movie tunnel. Each row has 20000 slots indexed by
        /// mark modulo 20000, all allocated in the constructor so lookups never see null.
        /// </summary>
        private MultipleRedundancy[,] MultipleRedundancyArray = new MultipleRedundancy[2, 20000];

        protected override EventLoopLevel Level
        {
            get
            {
                return EventLoopLevel.Low;
            }
        }

        protected override EventLoopType Type
        {
            get
            {
                return EventLoopType.ReceiveFromServer;
            }
        }

        protected override string Name
        {
            get
            {
                return "从服务器接收数据";
            }
        }


        public ReceiveFromServerService()
        {
            for (var x = 0; x < 20000; x++)
            {
                MultipleRedundancyArray[0, x] = new MultipleRedundancy();
                MultipleRedundancyArray[1, x] = new MultipleRedundancy();
            }
        }

        public override bool DoWork(EventLoopData e)
        {

            //解包、解密
            if (!UnPack(e))
            {
                e.Type = EventLoopType.End;
                return false;
            }

            //心跳包直接透传
            byte packHeader = Bytes.Read.U08(e.Buff, 2);
            // Bit 0x80 of the flag byte sends the frame to ServerHeartbeat before any duplicate or
            // IP checks.
            if ((packHeader & 128) != 0)
            {
                e.Type = EventLoopType.ServerHeartbeat;
                return false;
            }

            //去重
            if ((packHeader & 48) != 0)
            {
                // With bit 0x10 or 0x20 set, the frame is matched by mark and length. For example,
                // mark 40005 uses slot 5, and a later frame with mark 5 overwrites that slot, so
                // an older duplicate can pass once its entry is evicted.
                uint marks = Bytes.Read.U32(e.Buff, 24, true);
                int slot = (int)(marks % 20000);
                int tunnelId = (e.TunnelType == LineTunnelType.GAME) ? 0 : 1;
                if (MultipleRedundancyArray[tunnelId, slot].Value == marks
                    && MultipleRedundancyArray[tunnelId, slot].Len == e.Buff.Length)
                {
                    MultipleRedundancyArray[tunnelId, slot].Times++;
                    KLog.MultiIssued(string.Format("{0} 去除重复数据 {1} 长度{2} 出现次数：{3}", e.TunnelType, marks, e.Buff.Length, MultipleRedundancyArray[tunnelId, slot].Times));
                    e.Log.Add("重复数据");
                    e.Type = EventLoopType.End;
                    return false;
                }

                MultipleRedundancyArray[tunnelId, slot].Value = marks;
                MultipleRedundancyArray[tunnelId, slot].Len = e.Buff.Length;
                MultipleRedundancyArray[tunnelId, slot].Times = 1;
            }

            //解析包头
            if (!VerifyManager.IpPacket(e.Buff, 32u
                    , (uint)(e.Buff.Length - 32)))
            {
                e.Log.Add("非法的IP数据包");
                e.Type = EventLoopType.End;
                return false;
            }
            Parse(e);

            if (e.TunnelType == LineTunnelType.GAME)
                GlobalParameters.GameLineTunnel.TrafficStatistics.TotalReceive += e.Buff.Length;
            else
                GlobalParameters.MovieLineTunnel.TrafficStatistics.TotalReceive += e.Buff.Length;

            //根据协议获得下一个服务
            if (e.IPQuintet.Protocol == 0x11 && e.IPQuintet.SrcPort == 53)
                e.Type = EventLoopType.DnsUpdate;
            else
                e.Type = EventLoopType.ReorganizePackets;
            return false;

        }

        private bool UnPack(EventLoopData e)
        {
            // Decryption runs in place over the whole buffer before any header is read. The
            // big-endian first two bytes must then equal the datagram length; for example, a
            // 100-byte frame must start with 100.
            EncryptionAndDecryption.Decryption(e.Buff, 0, (uint)e.Buff.Length);
            if (e.Buff.Length < 32)
            {
                e.Log.Add("接收数据包长度小于转发包头");
                return false;
            }
            ushort remaining_len = Bytes.Read.U16(e.Buff, 0, true);
            if (e.Buff.Length != remaining_len)
            {
                e.Log.Add("接收数据包长度不等于实际长度");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies the IP packet that follows the RENRELIX2 header into a new buffer. The first
        /// USER_PACKET bytes of that buffer are left zero for ReorganizePacketsService to fill, and
        /// the fixed offsets below read fields of the copied IP header.
        /// </summary>
        private void Parse(EventLoopData e)
        {
            e.IPPacketLength = (uint)(e.Buff.Length - CONSTANTS.HEADER_LENGTH.RENRELIX2);
            e.IPStartingOffset = CONSTANTS.HEADER_LENGTH.USER_PACKET;
            byte[] buf = new byte[e.IPPacketLength + CONSTANTS.HEADER_LENGTH.USER_PACKET];
            Array.Copy(e.Buff, CONSTANTS.HEADER_LENGTH.RENRELIX2, buf, (long)e.IPStartingOffset, (long)e.IPPacketLength);
            e.Buff = buf;
            ushort frag = Bytes.Read.U16(buf, 46, true);
            if ((frag & 0x1fff) != 0)
                e.Log.Add("分片报文");
            e.IPQuintet = new IPQuintetToken();
            // Only a packet whose fragment offset bits (0x1fff) are clear carries the transport
            // header, so later fragments and ICMP (protocol 1) get port 0.
            if ((frag & 0x1fff) == 0)
            {
                e.IPQuintet.SrcPort = Bytes.Read.U16(e.Buff, 60, true);
                e.IPQuintet.DstPort = Bytes.Read.U16(e.Buff, 62, true);
            }
            else
            {
                e.IPQuintet.SrcPort = 0;
                e.IPQuintet.DstPort = 0;
            }
            e.IPQuintet.SrcIP = Bytes.Read.U32(e.Buff, 52, true);
            e.IPQuintet.DstIP = Bytes.Read.U32(e.Buff, 56, true);
            e.IPQuintet.Protocol = Bytes.Read.U08(e.Buff, 49);

            if (e.IPQuintet.Protocol == 1)
            {
                e.IPQuintet.SrcPort = 0;
                e.IPQuintet.DstPort = 0;
            }
            e.PacketType = CONSTANTS.DRIVER.DATA_TYPE.RECVPACKET;
            e.Log.Add(string.Format("{0}", e.IPQuintet));
            e.Log.Add(string.Format("数据包长度：{0}", e.IPPacketLength));
        }

    }
}
