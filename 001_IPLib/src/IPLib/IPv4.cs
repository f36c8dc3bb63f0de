/*
 * Reads IPv4, TCP and DNS header bit fields, turns addresses and protocol numbers into text, and
 * computes Internet checksums for IP, TCP, UDP and ICMP. RAW_CHECK_SUM is the entry point for a
 * buffer that holds a 40-byte USER_PACKET prefix followed by an IP packet. It rewrites the IP
 * header checksum and, unless the packet is a later fragment, optionally clamps the TCP MSS option
 * through TCP_MSS, then rewrites the transport checksum. The checksum helpers only read the buffer
 * and return a value for the caller to store. They do not check bounds, so the offsets and lengths
 * passed must fit the array.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace IPLib
{
    /// <summary>
    /// IPv4有关方法
    /// 请确定在使用该类里面的方法时  数据包内容是存在的  否则有出现数组越界的可能
    /// </summary>
    public static class IPv4
    {
        #region 位与描述

        /// <summary>
        /// Masks are named after their bit patterns. The 16-bit ones apply to the IP flags and
        /// fragment-offset word and to the DNS flags word.
        /// </summary>
        private const byte BIT8_1111_1111 = 0xff;
        private const byte BIT8_1111_0000 = 0xf0;
        private const byte BIT8_0000_1111 = 0x0f;
        private const byte BIT8_0000_0010 = 0x02;
        private const byte BIT8_0000_0001 = 0x01;

        private const ushort BIT16_1111_1111_1111_1111 = 0xffff;
        private const ushort BIT16_1000_0000_0000_0000 = 0x8000;
        private const ushort BIT16_0111_1000_0000_0000 = 0x7800;
        private const ushort BIT16_0000_0100_0000_0000 = 0x0400;
        private const ushort BIT16_0000_0010_0000_0000 = 0x0200;
        private const ushort BIT16_0000_0001_0000_0000 = 0x0100;
        private const ushort BIT16_0000_0000_1000_0000 = 0x0080;
        private const ushort BIT16_0000_0000_0000_1111 = 0x000f;
        private const ushort BIT16_0100_0000_0000_0000 = 0x4000;
        private const ushort BIT16_0010_0000_0000_0000 = 0x2000;

        /// <summary>
        /// 0x80
        /// </summary>
        public const byte BIT08_1000_0000 = 0x80;

        /// <summary>
        /// 0x40
        /// </summary>
        public const byte BIT08_0100_0000 = 0x40;

        /// <summary>
        /// 0x30
        /// </summary>
        public const byte BIT08_0011_0000 = 0x30;

        /// <summary>
        /// 0x20
        /// </summary>
        public const byte BIT08_0010_0000 = 0x20;

        /// <summary>
        /// 0x10
        /// </summary>
        public const byte BIT08_0001_0000 = 0x10;

        /// <summary>
        /// 0x1f
        /// </summary>
        public const byte BIT08_0001_1111 = 0x1f;

        #endregion

        #region IP首部的有关方法

        /// <summary>
        /// IP版本
        /// 长度 4bit
        /// </summary>
        /// <returns></returns>
        public static int IP_VERSION(byte value)
        {
            // High nibble of the first IP byte: 0x45 gives 4.
            return (value & BIT8_1111_0000) >> 4;
        }

        /// <summary>
        /// 首部长度
        /// 长度 4bit
        /// 单位：4字节
        /// </summary>
        /// <returns></returns>
        public static int IP_HEADER_LENGTH(byte value)
        {
            // The low nibble counts 4-byte words, so the result is in bytes: 0x45 gives 5 << 2 =
            // 20, and the largest possible value is 60.
            return (value & BIT8_0000_1111) << 2;
        }

        /// <summary>
        /// IP标志字段[0:0:0#DF:MF:0:0:0:0]
        /// 长度 1bit
        /// </summary>
        /// <returns></returns>
        public static int IP_FLAGS_DF(ushort value)
        {
            // Takes the 16-bit flags and fragment-offset word. DF is bit 14, so 0x4000 gives 1.
            return (value & BIT16_0100_0000_0000_0000) >> 14;
        }

        /// <summary>
        /// IP标志字段[0:0:0#DF:MF:0:0:0:0]
        /// 长度 1bit
        /// </summary>
        /// <returns></returns>
        public static int IP_FLAGS_MF(ushort value)
        {
            // MF is bit 13, so 0x2000 gives 1. A set MF or a nonzero 13-bit offset marks a
            // fragment.
            return (value & BIT16_0010_0000_0000_0000) >> 13;
        }

        #endregion

        #region DNS首部有关方法

        /// <summary>
        /// DNS报文类型
        /// 长度 1bit
        /// 0:查询  1:应答
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int DNS_FLAGS_QR(ushort value)
        {
            // Takes the 16-bit DNS flags word. For the response word 0x8180, QR is 1, RD and RA
            // are 1, and RCODE is 0.
            return (value & BIT16_1000_0000_0000_0000) >> 15;
        }

        /// <summary>
        /// DNS报文内的查询类型
        /// 长度 4bit
        /// 0:标准查询 1:反向查询 2:服务器状态查询
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int DNS_FLAGS_OPCODE(ushort value)
        {
            // Bits 11 to 14: 0x0800 gives 1.
            return (value & BIT16_0111_1000_0000_0000) >> 11;
        }

        /// <summary>
        /// 是否权威应答
        /// 长度 1bit
        /// 0:不是  1:是
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int DNS_FLAGS_AA(ushort value)
        {
            return (value & BIT16_0000_0100_0000_0000) >> 10;
        }

        /// <summary>
        /// 是否截断
        /// 长度 1bit
        /// 0:没截断  1:截断
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int DNS_FLAGS_TC(ushort value)
        {
            return (value & BIT16_0000_0010_0000_0000) >> 9;
        }

        /// <summary>
        /// 是否应该递归
        /// 长度 1bit
        /// 0:不递归  1:递归
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int DNS_FLAGS_RD(ushort value)
        {
            return (value & BIT16_0000_0001_0000_0000) >> 8;
        }

        /// <summary>
        /// 是否可用递归
        /// 长度 1bit
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int DNS_FLAGS_RA(ushort value)
        {
            return (value & BIT16_0000_0000_1000_0000) >> 7;
        }

        /// <summary>
        ///DNS响应码
        ///长度 4bit
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int DNS_FLAGS_RCODE(ushort value)
        {
            // Low four bits with no shift: 0x8183 gives 3.
            return value & BIT16_0000_0000_0000_1111;
        }

        #region TCP首部有关方法

        /// <summary>
        /// 同步位(SYN)
        /// 长度 1bit
        /// 用来在建立连接时同步序列号
        /// </summary>
        public static int TCP_FLAGS_SYN(byte value)
        {
            // Takes the TCP flags byte: 0x12 (SYN and ACK) gives 1.
            return (value & BIT8_0000_0010) >> 1;
        }

        /// <summary>
        /// 终止位
        /// 长度 1bit
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int TCP_FLAGS_FIN(byte value)
        {
            return value & BIT8_0000_0001;
        }

        /// <summary>
        /// 数据偏移
        /// 长度 4bit
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int TCP_HEADER_LENGTH(byte value)
        {
            // Unlike IP_HEADER_LENGTH, this returns the count of 4-byte words, not bytes: 0x50
            // gives 5, which means 20 bytes.
            return (value & BIT8_1111_0000) >> 4;
        }

        #endregion

        #endregion

        #region 他山之石

        #region 将点分十进制转换为整型

        /// <summary>
        /// 将点分十进制转换为整型  127.0.0.1 -> 0x7F000001
        /// </summary>
        /// <param name="value">待转换的点分十进制字符串</param>
        public static uint Dot2Int(string value)
        {
            // Same conversion as Algorithm.IPAddress.ToU32: the network-order bytes are reversed
            // for BitConverter on a little-endian machine.
            byte[] byts = IPAddress.Parse(value).GetAddressBytes();
            Array.Reverse(byts);
            return BitConverter.ToUInt32(byts, 0);
        }

        #endregion

        #region 将整形转换为点分十进制

        /// <summary>
        /// 将整形转换为点分十进制  0x7F000001 -> 127.0.0.1
        /// </summary>
        /// <param name="value">待转换的整数</param>
        public static string Int2Dot(uint value)
        {
            byte[] byts = BitConverter.GetBytes(value);
            return string.Format("{0}.{1}.{2}.{3}", byts[3], byts[2], byts[1], byts[0]);
        }

        #endregion

        #region 将协议号转换为字符串

        /// <summary>
        /// 将IP报文的协议号转换为字符串
        /// </summary>
        /// <param name="value">协议号</param>
        /// <returns></returns>
        public static string ProtocolToString(byte value)
        {
            if (value == (byte)ProtocolType.Tcp)
            {
                return "TCP";
            }
            else if (value == (byte)ProtocolType.Udp)
            {
                return "UDP";
            }
            else if (value == (byte)ProtocolType.Icmp)
            {
                return "ICMP";
            }
            else
            {
                // Unlike Algorithm.IPAddress.ToProtocol, an unknown number is wrapped in text: 47
                // gives "UNKNOW(47)".
                return string.Format("UNKNOW({0})", value);
            }
        }

        #endregion

        #region 计算IP校验和

        /// <summary>
        /// 计算IP校验和
        /// </summary>
        /// <param name="raw_data">IP数据包</param> 
        /// <param name="offset">起始偏移</param> 
        public static ushort IP_CHECKSUM(byte[] raw_data, uint offset)
        {
            // Sums even-offset and odd-offset header bytes separately, then recombines them as
            // high << 8 + low, which equals summing 16-bit words. Even a 60-byte header adds at
            // most 30 × 255 = 7650 to each accumulator, so the ushort sums cannot overflow.
            ushort hightSum = 0;
            ushort lowSum = 0;
            int count = IP_HEADER_LENGTH(raw_data[offset]);
            for (int i = 0; i < count; i += 2)
            {
                // Offset 10 is the checksum field itself, so its old value does not feed the new
                // sum.
                if (i != 10)//跳过校验和
                {
                    hightSum += raw_data[i + offset];
                    lowSum += raw_data[i + 1 + offset];
                }
            }
            ulong sum = ((ulong)hightSum << 8) + (ulong)lowSum;
            // Folds carries above bit 15 back into the low 16 bits, as the one's-complement sum
            // requires. The cast after ~ keeps only the low 16 bits.
            sum = (sum >> 16) + (sum & 0xffff);
            sum = sum + (sum >> 16);
            return (ushort)~sum;
        }

        #endregion

        #region 计算TCP校验和

        /// <summary>
        /// 计算TCP校验和
        /// </summary>
        /// <param name="raw_data">IP数据包</param>
        /// <param name="offset">起始偏移</param>
        /// <param name="ip_len">数据包长度</param>
        public static ushort TCP_CHECKSUM(byte[] raw_data, uint offset, uint ip_len)
        {
            // Starts with the pseudo-header: the source and destination addresses as four 16-bit
            // words, the protocol byte, and the TCP length.
            uint sum = 0;
            //SrcIP  
            sum += BytesHelper.ReadUInt16(raw_data, offset + 12, true);
            sum += BytesHelper.ReadUInt16(raw_data, offset + 12 + 2, true);
            //DstIP  
            sum += BytesHelper.ReadUInt16(raw_data, offset + 16, true);
            sum += BytesHelper.ReadUInt16(raw_data, offset + 16 + 2, true);
            //协议类型  6
            sum += BytesHelper.ReadUInt8(raw_data, offset + 9);
            //TCP长度  
            ushort headerLength = (ushort)IP_HEADER_LENGTH(raw_data[offset]);
            // The TCP length is the IP packet length minus the IP header. For example, ip_len 60
            // with a 20-byte header gives 40, summed as words at offsets 20 to 58.
            sum += (ip_len - headerLength);
            for (uint i = headerLength; i < ip_len; i += 2)
            {
                // headerLength + 16 is the TCP checksum field; it is skipped so a stale value does
                // not enter the sum.
                if (i == headerLength + 16)
                {
                    continue;
                }
                // An odd trailing byte is padded with a zero low byte: with ip_len 61, byte 60 is
                // added as byte60 << 8.
                if (i + 1 == ip_len)
                {
                    sum += (ushort)(BytesHelper.ReadUInt8(raw_data, i + offset) << 8);
                }
                else
                {
                    sum += BytesHelper.ReadUInt16(raw_data, i + offset, true);
                }
            }
            sum = (sum >> 16) + (sum & 0xffff);
            sum += (sum >> 16);
            sum = ~sum & 0xffff;
            return (ushort)sum;
        }

        #endregion

        #region 计算UDP校验和

        /// <summary>
        /// 计算UDP校验和
        /// </summary>
        /// <param name="raw_data">IP数据包</param>
        /// <param name="offset">起始偏移</param>
        /// <param name="ip_len">数据包长度</param>
        public static ushort UDP_CHECKSUM(byte[] raw_data, uint offset, uint ip_len)
        {
            //计算校验和  
            uint sum = 0;
            //SrcIP  
            sum += BytesHelper.ReadUInt16(raw_data, offset + 12, true);
            sum += BytesHelper.ReadUInt16(raw_data, offset + 12 + 2, true);
            //DstIP  
            sum += BytesHelper.ReadUInt16(raw_data, offset + 16, true);
            sum += BytesHelper.ReadUInt16(raw_data, offset + 16 + 2, true);
            //协议类型  17
            sum += BytesHelper.ReadUInt8(raw_data, offset + 9);
            //UDP长度  
            ushort headerLength = (ushort)IP_HEADER_LENGTH(raw_data[offset]);
            // Same pseudo-header scheme as TCP_CHECKSUM, using the UDP length.
            sum += (ip_len - headerLength);
            for (uint i = headerLength; i < ip_len; i += 2)
            {
                // The UDP checksum field sits 6 bytes into the UDP header.
                if (i == headerLength + 6)
                {
                    continue;
                }
                if (i + 1 == ip_len)
                {
                    sum += (ushort)(BytesHelper.ReadUInt8(raw_data, i + offset) << 8);
                }
                else
                {
                    sum += BytesHelper.ReadUInt16(raw_data, i + offset, true);
                }
            }
            sum = (sum >> 16) + (sum & 0xffff);
            sum += (sum >> 16);
            sum = ~sum & 0xffff;
            return (ushort)sum;
        }


        #endregion

        #region 计算ICMP校验和

        /// <summary>
        /// 计算ICMP校验和
        /// </summary>
        /// <param name="ipPacket">IP数据包</param>
        /// <param name="offset">起始偏移</param>
        /// <param name="ipLen">数据包长度</param>
        public static ushort ICMP_CHECKSUM(byte[] ipPacket, uint offset, uint ipLen)
        {
            //计算校验和  
            uint sum = 0;
            //IP首部长度  
            ushort icmpLen = (ushort)IP_HEADER_LENGTH(ipPacket[offset]);
            // icmpLen holds the IP header length, so summing starts at the ICMP header; ICMP adds
            // no pseudo-header.
            for (uint i = icmpLen; i < ipLen; i += 2)
            {
                if ((i == icmpLen + 2))//跳过校验和所在的两个字节
                {
                    continue;
                }
                if (i + 1 == ipLen)
                {
                    sum += (ushort)(BytesHelper.ReadUInt8(ipPacket, i + offset) << 8);
                }
                else
                {
                    sum += BytesHelper.ReadUInt16(ipPacket, i + offset, true);
                }
            }
            sum = (sum >> 16) + (sum & 0xffff);
            sum += (sum >> 16);
            sum = ~sum & 0xffff;
            return (ushort)sum;
        }

        #endregion

        #region 包验证

        /// <summary>
        /// buff holds the 40-byte USER_PACKET prefix followed by the IP packet. nRecv is the total
        /// length including the prefix, so the IP packet is nRecv - 40 bytes long starting at
        /// offset 40. Any exception, such as an index past the array, is caught and ignored,
        /// leaving whatever fields were already rewritten.
        /// </summary>
        public static void RAW_CHECK_SUM(ref byte[] buff, uint nRecv, bool isSendOut, bool isChangeMss)
        {
            try
            {
                //计算IP校验和  
                ushort ipChecksum = IPv4.IP_CHECKSUM(buff, CONSTANTS.HEADER_LENGTH.USER_PACKET);
                // 50 = 40 + 10, the IP checksum field. This is rewritten for every packet,
                // fragments included.
                Algorithm.Bytes.Write.U16(buff, 50, ipChecksum);

                // 49 = 40 + 9 is the protocol byte, and 46 below = 40 + 6 is the flags and
                // fragment-offset word.
                byte ip_protocol = Algorithm.Bytes.Read.U08(buff, 49);
                //传输层首部起点（IP首部可能带选项）
                uint transport = CONSTANTS.HEADER_LENGTH.USER_PACKET + (uint)IP_HEADER_LENGTH(buff[CONSTANTS.HEADER_LENGTH.USER_PACKET]);
                ushort offset_flags = Algorithm.Bytes.Read.U16(buff, 46, true);
                // A nonzero fragment offset means this piece holds no transport header, so only
                // the IP checksum is updated.
                if ((offset_flags & 0x1FFF) != 0)
                {
                    return;
                }

                if (ip_protocol == (byte)ProtocolType.Tcp)
                {
                    if (isChangeMss)
                    {
                        // MSS clamping changes TCP bytes, so it must run before the TCP checksum
                        // is computed.
                        TCP_MSS(buff, CONSTANTS.HEADER_LENGTH.USER_PACKET, nRecv - CONSTANTS.HEADER_LENGTH.USER_PACKET);
                    }

                    //计算TCP校验和  
                    ushort tcpChecksum = IPv4.TCP_CHECKSUM(buff, CONSTANTS.HEADER_LENGTH.USER_PACKET, nRecv - CONSTANTS.HEADER_LENGTH.USER_PACKET);
                    // transport + 16 is the TCP checksum field; transport already accounts for any
                    // IP header options.
                    Algorithm.Bytes.Write.U16(buff, transport + 16, tcpChecksum);
                    return;
                }
                if (ip_protocol == (byte)ProtocolType.Udp)
                {
                    // A flags word of exactly 0x4000 (DF only) or 0 means an unfragmented datagram
                    // whose whole payload is present, so a real checksum can be computed.
                    if (offset_flags == BIT16_0100_0000_0000_0000 || offset_flags == 0)
                    {
                        //计算UDP校验和  
                        ushort udpChecksum = IPv4.UDP_CHECKSUM(buff, CONSTANTS.HEADER_LENGTH.USER_PACKET, nRecv - CONSTANTS.HEADER_LENGTH.USER_PACKET);
                        Algorithm.Bytes.Write.U16(buff, transport + 6, udpChecksum);
                        return;
                    }
                    else if ((offset_flags & 0x2000) != 0)
                    {
                        //首个分片只有整个数据报的一部分，无法计算校验和，置0表示不校验
                        Algorithm.Bytes.Write.U16(buff, transport + 6, 0);
                        return;
                    }
                    else
                    {
                        //计算UDP校验和  

                        ushort udpChecksum = IPv4.UDP_CHECKSUM(buff, CONSTANTS.HEADER_LENGTH.USER_PACKET, nRecv - CONSTANTS.HEADER_LENGTH.USER_PACKET);
                        // The remaining case has offset 0 and MF clear but other flag bits set,
                        // for example 0xC000, and is treated like an unfragmented datagram.
                        Algorithm.Bytes.Write.U16(buff, transport + 6, udpChecksum);
                    }
                    return;
                }
                if (ip_protocol == (byte)ProtocolType.Icmp)
                {
                    //计算ICMP校验和  

                    ushort icmpChecksum = IPv4.ICMP_CHECKSUM(buff, CONSTANTS.HEADER_LENGTH.USER_PACKET, nRecv - CONSTANTS.HEADER_LENGTH.USER_PACKET);
                    // transport + 2 is the ICMP checksum field.
                    Algorithm.Bytes.Write.U16(buff, transport + 2, icmpChecksum);
                    return;
                }
            }
            catch { }
        }

        #endregion

        #region 屏蔽掉TCP的MSS

        /// <summary>
        /// 对TCP数据报修改MSS
        /// </summary>
        /// <param name="data">TCP数据报</param>
        /// <param name="ipfrom">起始偏移</param>
        /// <param name="iplen">长度</param>
        /// <returns>修改返回true，未修改返回false</returns>
        public static bool TCP_MSS(byte[] data, uint ipfrom, uint iplen)
        {
            // ipfrom + 33 is the TCP flags byte when the IP header is 20 bytes (20 + 13). Packets
            // without SYN carry no MSS option and are left alone.
            if (TCP_FLAGS_SYN(BytesHelper.ReadUInt8(data, ipfrom + 33)) != 1)
            {
                return false;
            }

            // s_indx is the TCP header start and iplen2 the TCP length, both assuming a 20-byte IP
            // header. Options begin 20 bytes into the TCP header, and the walk runs to the end of
            // the packet.
            uint s_indx = ipfrom + 20;
            uint iplen2 = iplen - 20;

            uint p = s_indx + 20;
            uint pend = s_indx + iplen2;
            uint ptmp = p;
            while (ptmp < pend)
            {
                // A single remaining byte cannot hold a kind and length pair, so the walk stops.
                if (ptmp + 1 == pend)
                {
                    break;
                }

                // Matches only a well-formed MSS option (kind 2, length 4, fully inside the
                // packet) whose value exceeds MSS.MAX (1280).
                if (data[ptmp] == CONSTANTS.TCP.OPTION.MSS.VALUE && (pend - ptmp >= CONSTANTS.TCP.OPTION.MSS.LENGTH) && data[ptmp + 1] == 4 && BytesHelper.ReadUInt16(data, ptmp + 2, true) > CONSTANTS.TCP.OPTION.MSS.MAX)
                {
                    // Writes 0x05, 0x00, which is 0x0500 = 1280, so a SYN offering 1460 is
                    // rewritten to offer 1280. The TCP checksum must be recomputed afterwards, as
                    // RAW_CHECK_SUM does.
                    data[ptmp + 3] = System.Convert.ToByte(0);
                    data[ptmp + 2] = System.Convert.ToByte(5);
                    return true;
                }
                else
                {
                    // Kinds 0 (end of list) and 1 (no-op) are a single byte long.
                    if (data[ptmp] < 2)
                    {
                        ptmp++;
                    }
                    else
                    {
                        // Other kinds advance by their length byte. A zero length falls through to
                        // a one-byte step, so the loop always moves forward.
                        if ((ptmp + 1 < pend) && (data[ptmp + 1] != 0))
                        {
                            ptmp += data[ptmp + 1];
                        }
                        else
                        {
                            ptmp++;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #endregion
    }

}
