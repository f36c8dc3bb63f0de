/*
 * Prepares packets for channel allocation. ICMP is forwarded as is, and TCP passes through
 * IPv4.TCP_MSS first. A UDP packet that exceeds CONSTANTS.MTU once
 * RENRELIX_ADDITIONAL_HEADER_LENGTH is added is split into IPv4 fragments, each forwarded as its
 * own EventLoopData, and the original is marked End. Other protocols return false untouched.
 */
using System;

namespace IPLib
{
    public class IPConverService : EventLoopServiceBase
    {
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
                return EventLoopType.IPConver;
            }
        }

        protected override string Name
        {
            get
            {
                return "IP数据包处理";
            }
        }

        private const uint RENRELIX_ADDITIONAL_HEADER_LENGTH = 60;

        public override bool DoWork(EventLoopData e)
        {
            // ICMP 
            if (e.IPQuintet.Protocol == 1)
            {
                ForwardEventLoopManager.Instance.Push(EventLoopType.ChannelAllocate, e);
                return true;
            }

            // UDP Length > MTU
            if (e.IPQuintet.Protocol == 17)
            {
                UDPSubcontracting(e);
                return true;
            }


            // MSS
            if (e.IPQuintet.Protocol == 6)
            {
                RecalculateMSSS(e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Assumes a 20-byte IPv4 header at byte 40 with the payload from 60, so the UDP header
        /// travels in the first fragment's payload. A 3000-byte payload becomes fragments of 1400,
        /// 1400 and 200 bytes with offset fields 0, 175 and 350, and more-fragments set on the
        /// first two. A 2800-byte payload gives two 1400-byte fragments, the second without the
        /// flag.
        /// </summary>
        private void UDPSubcontracting(EventLoopData e)
        {
            if (e.IPPacketLength + RENRELIX_ADDITIONAL_HEADER_LENGTH <= CONSTANTS.MTU)
            {
                e.Log.Add($"UDP报文长度小于MTU");
                ForwardEventLoopManager.Instance.Push(EventLoopType.ChannelAllocate, e);
                return;
            }
            // Fragment offsets count 8-byte units, so every non-final fragment must be a multiple
            // of 8; 1400 already is, so the rounding below leaves it unchanged.
            uint fragmentSize = 1400;
            uint ipSendLenth = e.IPPacketLength - 20;
            byte[] ipHeader = new byte[20];
            byte[] ipSendBuffer = new byte[ipSendLenth];

            Array.Copy(e.Buff, 40, ipHeader, 0, 20);
            Array.Copy(e.Buff, 60, ipSendBuffer, 0, ipSendLenth);


            // RFC791
            fragmentSize -= fragmentSize % 8;

            uint cursor = 0;
            while (cursor < ipSendLenth)
            {
                // Each pass restores the saved header, because the previous fragment overwrote the
                // total length at 42 and the fragment field at 46. The fragment field is rebuilt
                // from this zero, so the original flags, don't-fragment included, are not kept.
                ushort param = 0;
                // 包头
                Array.Copy(ipHeader, 0, e.Buff, 40, 20);
                uint ipPacketSendLength = fragmentSize;

                if (cursor + ipPacketSendLength >= ipSendLenth)
                {
                    ipPacketSendLength = ipSendLenth - cursor;
                }
                else
                {
                    param |= 1 << 13;
                }

                Algorithm.Bytes.Write.U16(e.Buff, 42, (ushort)(ipPacketSendLength + 20));
                param |= (ushort)(cursor / 8);
                Algorithm.Bytes.Write.U16(e.Buff, 46, param);
                Array.Copy(ipSendBuffer, cursor, e.Buff, 60, ipPacketSendLength);

                EventLoopData current = new EventLoopData(e);
                current.Log.Add($"UDP第{cursor / fragmentSize + 1}片数据包，长度 {ipPacketSendLength}");
                current.IPPacketLength = ipPacketSendLength + 20;
                ForwardEventLoopManager.Instance.Push(EventLoopType.ChannelAllocate, current);
                cursor += fragmentSize;
            }

            e.Log.Add($"已被分片，丢弃原数据包");
            e.Type = EventLoopType.End;

            return;
        }

        private void RecalculateMSSS(EventLoopData data)
        {
            IPv4.TCP_MSS(data.Buff, data.IPStartingOffset, data.IPPacketLength);
            ForwardEventLoopManager.Instance.Push(EventLoopType.ChannelAllocate, data);
        }
    }
}
