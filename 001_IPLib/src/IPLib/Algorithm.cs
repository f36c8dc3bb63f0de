/*
 * Groups the packet helpers used by the tunnel code: a byte-level cipher for the 32-byte protocol
 * header and the body after it, IPv4 address and protocol-number formatting, building and
 * re-flagging that header, a time-based starting value, and big-endian byte readers and writers.
 * Pack.RENRELIX writes the header fields through Bytes.Write and then calls Encryption. Multiple
 * decrypts a copy, changes one flag byte and encrypts it again. The cipher keeps its per-packet
 * key in header byte 3, so Encryption must run the body step before the header step and Decryption
 * must run them in the reverse order. Pack keeps one shared counter, seeded from Time, that
 * numbers every packet it builds.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;

namespace IPLib
{
    public static class Algorithm
    {
        /// <summary>
        /// 加密与解密
        /// </summary>
        public static class EncryptionAndDecryption
        {
            /// <summary>
            /// 随机种子
            /// </summary>
            private static Random Random = new Random();

            /// <summary>
            /// 随机数种子
            /// </summary>
            private static byte Magic
            {
                get
                {
                    // Each read draws a fresh value from the shared Random. Next() % 255 lies in
                    // 0..254, so adding 1 gives a key in 1..255 and never 0. A key of 0 would
                    // leave the header unchanged by the XOR in EncryptionHeader.
                    return (byte)((Random.Next() % 255) + 1);
                }
            }

            /// <summary>
            /// 加密
            /// </summary>
            /// <param name="data"></param>
            /// <param name="startIndex"></param>
            /// <param name="dataLength"></param>
            public static void Encryption(byte[] data, uint startIndex, uint dataLength)
            {
                // The body step runs first because EncryptionBody picks the key and stores it at
                // startIndex + 3, and EncryptionHeader then reads that byte as its key. Swapping
                // the two calls would XOR the header with whatever byte 3 held before, not with
                // the body key.
                EncryptionBody(data, startIndex, dataLength);
                EncryptionHeader(data, startIndex);
            }

            /// <summary>
            /// 解密
            /// </summary>
            /// <param name="data"></param>
            /// <param name="startIndex"></param>
            /// <param name="dataLength"></param>
            public static void Decryption(byte[] data, uint startIndex, uint dataLength)
            {

                // This is the reverse order of Encryption: DecryptionHeader undoes the header XOR
                // and leaves the key readable at byte 3, and DecryptionBody then reads it. data
                // must hold at least 32 bytes from startIndex and dataLength bytes in all.
                DecryptionHeader(data, startIndex);
                DecryptionBody(data, startIndex, dataLength);
            }

            /// <summary>
            /// 加密数据头32个字节
            /// </summary>
            /// <param name="data"></param>
            /// <param name="startIndex"></param>
            public static void EncryptionHeader(byte[] data, uint startIndex)
            {
                // The key was written to byte 3 by EncryptionBody. The loop below XORs byte 3 with
                // itself, turning it to 0, so the key is saved here and written back afterwards.
                byte magic = Bytes.Read.U08(data, startIndex + 3);

                // The header span is always HEADER_LENGTH.RENRELIX2 (32) bytes, whatever
                // dataLength is.
                uint tempCycleEnd = startIndex + CONSTANTS.HEADER_LENGTH.RENRELIX2;
                for (uint i = startIndex; i < tempCycleEnd; i++)
                {
                    data[i] = (byte)(data[i] ^ magic);
                }

                // Restores the plain key so the receiver can read it from byte 3 before undoing
                // anything. Example with key 0x07: a header byte 0x12 becomes 0x15, and byte 3
                // reads 0x07 again.
                Bytes.Write.U08(data, startIndex + 3, magic);
            }

            /// <summary>
            /// 加密数据的正文
            /// </summary>
            /// <param name="data"></param>
            /// <param name="startIndex"></param>
            /// <param name="dataLength"></param>
            private static void EncryptionBody(byte[] data, uint startIndex, uint dataLength)
            {
                // The body runs from the end of the 32-byte header to startIndex + dataLength. If
                // dataLength is 32 or less the loop does nothing, but the key is still stored.
                uint tempCycleStart = startIndex + CONSTANTS.HEADER_LENGTH.RENRELIX2;
                uint tempCycleEnd = startIndex + dataLength;
                byte magic = Magic;
                uint j = tempCycleStart;
                // t walks the table from the key upward, one entry per body byte, so the same key
                // and length always give the same keystream. With key 10, the first three body
                // bytes are XORed with UINT8_DIC[10], [11] and [12].
                uint t = magic;
                while (j < tempCycleEnd)
                {
                    data[j] = (byte)(data[j] ^ (DigitalDictionary.UINT8_DIC[t]));
                    j++;
                    t++;
                }

                // Overwrites header byte 3 with the key, whatever the caller put there;
                // EncryptionHeader relies on this.
                Bytes.Write.U08(data, startIndex + 3, magic);
            }

            /// <summary>
            /// 解密数据头32个字节
            /// </summary>
            /// <param name="data"></param>
            /// <param name="startIndex"></param>
            public static void DecryptionHeader(byte[] data, uint startIndex)
            {
                // After EncryptionHeader, byte 3 holds the key in plain form while the other 31
                // header bytes are XORed with it, so the same XOR restores them.
                byte magic = Bytes.Read.U08(data, startIndex + 3);

                uint tempCycleEnd = startIndex + CONSTANTS.HEADER_LENGTH.RENRELIX2;
                for (uint i = startIndex; i < tempCycleEnd; i++)
                {
                    data[i] = (byte)(data[i] ^ magic);
                }

                // Byte 3 became 0 in the loop. Writing the key back leaves it for DecryptionBody,
                // so after decryption byte 3 holds the key rather than the 0 that Pack.RENRELIX
                // wrote.
                Bytes.Write.U08(data, startIndex + 3, magic);
            }

            /// <summary>
            /// 解密数据的正文
            /// </summary>
            /// <param name="data"></param>
            /// <param name="startIndex"></param>
            /// <param name="dataLength"></param>
            private static void DecryptionBody(byte[] data, uint startIndex, uint dataLength)
            {
                uint tempCycleStart = startIndex + CONSTANTS.HEADER_LENGTH.RENRELIX2;
                uint tempCycleEnd = startIndex + dataLength;
                // Reads the key restored by DecryptionHeader and replays the same keystream; XOR
                // with the same table entry twice gives back the plain byte.
                byte magic = Bytes.Read.U08(data, startIndex + 3);
                uint j = tempCycleStart;
                uint t = magic;
                while (j < tempCycleEnd)
                {
                    data[j] = (byte)(data[j] ^ (DigitalDictionary.UINT8_DIC[t]));
                    j++;
                    t++;
                }
            }
        }

        public static class IPAddress
        {
            #region IP转换

            /// <summary>
            /// 由点分十进制字符串转换为整数
            /// </summary>
            /// <param name="value">127.0.0.1->0x7F000001</param> 
            public static uint ToU32(string value)
            {
                // GetAddressBytes returns the bytes in network order (127, 0, 0, 1). Reversing
                // them lets BitConverter on a little-endian machine produce 0x7F000001. Parse
                // throws on a string that is not an address.
                byte[] byts = System.Net.IPAddress.Parse(value).GetAddressBytes();
                Array.Reverse(byts);
                return BitConverter.ToUInt32(byts, 0);
            }

            /// <summary>
            /// 由整数转换为点分十进制字符串
            /// </summary>
            /// <param name="value">0x7F000001->127.0.0.1</param> 
            public static string ToDot(uint value)
            {
                // On a little-endian machine BitConverter puts the least significant byte first,
                // so the bytes are printed from index 3 down to 0.
                byte[] byts = BitConverter.GetBytes(value);
                return string.Format("{0}.{1}.{2}.{3}", byts[3], byts[2], byts[1], byts[0]);
            }

            public static string ToProtocol(uint value)
            {
                // The protocol numbers 1, 6 and 17 map to names; any other value is returned as
                // its decimal text, so 47 gives "47".
                switch (value)
                {
                    case CONSTANTS.PROTOCOL.ICMP:
                        return "ICMP";
                    case CONSTANTS.PROTOCOL.TCP:
                        return "TCP";
                    case CONSTANTS.PROTOCOL.UDP:
                        return "UDP";
                    default:
                        return string.Format("{0}", value);
                }
            }
            #endregion
        }

        /// <summary>
        /// 包相关操作
        /// </summary>
        public static class Pack
        {
            /// <summary>
            /// 添加GOGO协议包
            /// </summary>
            /// <param name="buff">数据包的内容</param>
            /// <param name="length">数据包的长度</param>
            /// <param name="token"></param>
            /// <param name="type"></param>
            /// <param name="bEncryption"></param>
            /// <param name="exit"></param>
            public static void RENRELIX(byte[] buff, ushort length, LineTunnleToken token, RenrelixPackageType type, bool bEncryption = true, uint exit = 0)
            {
                // Fills the first 32 bytes of buff with the protocol header and, by default,
                // encrypts the whole packet of length bytes in place. The payload must already sit
                // after the header, and length must count the header too.
                byte dev = token.Dev;
                byte type_flag = 0;

                uint transfer = token.Transfer.U32;
                uint exporter = token.Exporter.U32;

                uint redundancy = 0;

                switch (type)
                {
                    case RenrelixPackageType.Echo:
                    case RenrelixPackageType.EchoB:
                        // Bit 0x80 marks both echo kinds. The 0x10 and 0x20 bits below mark double
                        // and triple copies, and only for normal packets on a UDP tunnel.
                        type_flag |= 0x80;
                        break;
                }

                if ((type == RenrelixPackageType.Normal) && token.SockType == SockType.UDP && token.Multiple == MultipleType.Double)
                {
                    type_flag |= 0x10;
                }

                if ((type == RenrelixPackageType.Normal) && token.SockType == SockType.UDP && token.Multiple == MultipleType.Triple)
                {
                    type_flag |= 0x20;
                }

                // Each call takes the current counter value and then advances it, so successive
                // packets built in this process carry consecutive values.
                redundancy = RedundancyNumber;
                RedundancyNumber++;
                if (exit > 0)//非回包重定向
                {
                    // A nonzero exit replaces the token's exporter; 0 keeps it.
                    exporter = exit;
                }

                // An Echo packet ignores exit: transfer is cleared and exporter points back at the
                // token's entrance. EchoB keeps the normal transfer and exporter.
                if (type == RenrelixPackageType.Echo)
                {
                    transfer = 0;
                    exporter = token.Entrance.U32;
                }

                // Header layout, with multi-byte fields high byte first: 0-1 length, 2 flags, 3
                // key slot (0 here, filled by Encryption), 4-5 Limit, 6 Dev, 7 zero, 8-11 Uid,
                // 12-15 entrance, 16-19 transfer, 20-23 exporter, 24-27 counter, 28-31 zero.
                Bytes.Write.U16(buff, 0, length);
                Bytes.Write.U08(buff, 2, type_flag);
                Bytes.Write.U08(buff, 3, 0);

                Bytes.Write.U16(buff, 4, token.Limit);
                Bytes.Write.U08(buff, 6, dev);
                Bytes.Write.U08(buff, 7, 0);

                // The true argument makes Write.U32 emit the most significant byte first.
                Bytes.Write.U32(buff, 8, token.Uid, true);
                Bytes.Write.U32(buff, 12, token.Entrance.U32, true);//该IP需要转发到的IP地址

                Bytes.Write.U32(buff, 16, transfer, true);
                Bytes.Write.U32(buff, 20, exporter, true);//该值用来进行“重定向”

                Bytes.Write.U32(buff, 24, redundancy, true);

                Bytes.Write.U16(buff, 28, 0);
                Bytes.Write.U16(buff, 30, 0);

                if (bEncryption)
                {
                    // When bEncryption is false this is skipped, leaving the header readable and
                    // byte 3 at 0.
                    Algorithm.EncryptionAndDecryption.Encryption(buff, 0, length);
                }
            }


            /// <summary>
            /// 复制多路数据
            /// </summary>
            /// <param name="buff"></param>
            /// <param name="multipleType"></param>
            /// <returns></returns>
            public static byte[] Multiple(byte[] buff, MultipleType multipleType)
            {
                // Works on a copy, so the caller's encrypted buffer stays unchanged. The whole
                // array length is used as the packet length, so buff must hold exactly one packet.
                byte[] mBuff = new byte[buff.Length];
                Array.Copy(buff, mBuff, buff.Length);
                // The flag byte can only be read after decryption.
                Algorithm.EncryptionAndDecryption.Decryption(mBuff, 0, (uint)mBuff.Length);

                byte type_flag = Bytes.Read.U08(mBuff, 2);

                // Haploid adds no bit, but the copy is still decrypted and encrypted again.
                if (multipleType == MultipleType.Double)
                {
                    type_flag |= 0x10;
                }

                if (multipleType == MultipleType.Triple)
                {
                    type_flag |= 0x20;
                }

                Bytes.Write.U08(mBuff, 2, type_flag);
                // Encrypting again draws a new key, so the copy's body bytes differ from the
                // source buffer's even where the content matches.
                Algorithm.EncryptionAndDecryption.Encryption(mBuff, 0, (uint)mBuff.Length);

                return mBuff;
            }
            /// <summary>
            /// 用于包去重的一个随机开始数值
            /// </summary>
            static uint RedundancyNumber = Algorithm.Time.DecreasingTimeSlice();
        }

        /// <summary>
        /// Time类
        /// </summary>
        public static class Time
        {
            /// <summary>
            /// 使用(uint.MaxValue - 从1970年开始经过的S秒) % 400000 * 10000 的方式来产生起始数值
            /// </summary>
            /// <returns></returns>
            public static uint DecreasingTimeSlice()
            {
                // Counts the time from the fixed start date above to the local DateTime.Now; the
                // cast below keeps whole seconds only.
                TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);

                uint value = (uint)ts.TotalSeconds;

                // uint.MaxValue - s falls by 1 each second, so the remainder modulo 400000 usually
                // falls by 1 and the result by 10000. The largest result, 399999 × 10000 =
                // 3,999,990,000, still fits in a uint. Example: s = 1,000,000 gives 4,293,967,295
                // % 400000 = 367,295, times 10000 = 3,672,950,000.
                return (((uint.MaxValue - value) % 400000) * 10000);
            }
        }

        /// <summary>
        /// 字节顺序相关操作
        /// </summary>
        public static class Bytes
        {
            #region 写字节

            /// <summary>
            /// 写字节
            /// </summary>
            public static class Write
            {
                /// <summary>
                /// 写8位整型
                /// </summary>
                /// <param name="data">字节数组</param>
                /// <param name="offset">偏移量</param>
                /// <param name="value">写入值</param>
                public static void U08(byte[] data, uint offset, byte value)
                {
                    data[offset] = value;
                }

                /// <summary>
                /// 写16位整型
                /// </summary>
                /// <param name="data">字节数组</param>
                /// <param name="offset">偏移量</param>
                /// <param name="value">16位整型</param> 
                public static void U16(byte[] data, uint offset, ushort value)
                {
                    // GetBytes follows the machine's byte order. On a little-endian machine
                    // bytes[1] is the high byte, so 0x1234 is stored as 0x12, 0x34.
                    byte[] bytes = BitConverter.GetBytes(value);
                    data[offset] = bytes[1];
                    data[offset + 1] = bytes[0];
                }

                /// <summary>
                /// 写32位整型
                /// </summary>
                /// <param name="data">字节数组</param>
                /// <param name="offset">偏移量</param>
                /// <param name="value">32位整型</param>
                /// <param name="is_little_endian">true按大端排序，false按小端排序，默认大端</param>
                public static void U32(byte[] data, uint offset, uint value, bool is_little_endian = true)
                {
                    // true stores the most significant byte first (0x7F000001 as 7F 00 00 01);
                    // false stores the bytes in the machine's own order.
                    byte[] bytes = BitConverter.GetBytes(value);
                    if (is_little_endian)
                    {
                        data[offset] = bytes[3];
                        data[offset + 1] = bytes[2];
                        data[offset + 2] = bytes[1];
                        data[offset + 3] = bytes[0];
                    }
                    else
                    {
                        data[offset] = bytes[0];
                        data[offset + 1] = bytes[1];
                        data[offset + 2] = bytes[2];
                        data[offset + 3] = bytes[3];
                    }
                }

                /// <summary>
                /// 写64位整型
                /// </summary>
                /// <param name="data">字节数组</param>
                /// <param name="offset">偏移量</param>
                /// <param name="value">64位整型</param>
                /// <param name="is_little_endian">true按大端排序，false按小端排序，默认大端</param>
                public static void U64(byte[] data, uint offset, ulong value, bool is_little_endian = true)
                {
                    // Same scheme as U32, over eight bytes.
                    byte[] bytes = BitConverter.GetBytes(value);
                    if (is_little_endian)
                    {
                        data[offset] = bytes[7];
                        data[offset + 1] = bytes[6];
                        data[offset + 2] = bytes[5];
                        data[offset + 3] = bytes[4];
                        data[offset + 4] = bytes[3];
                        data[offset + 5] = bytes[2];
                        data[offset + 6] = bytes[1];
                        data[offset + 7] = bytes[0];
                    }
                    else
                    {
                        data[offset] = bytes[0];
                        data[offset + 1] = bytes[1];
                        data[offset + 2] = bytes[2];
                        data[offset + 3] = bytes[3];
                        data[offset + 4] = bytes[4];
                        data[offset + 5] = bytes[5];
                        data[offset + 6] = bytes[6];
                        data[offset + 7] = bytes[7];
                    }
                }
            }

            #endregion

            #region 读字节

            /// <summary>
            /// 读字节
            /// </summary>
            public static class Read
            {
                /// <summary>
                /// 读8位整型
                /// </summary>
                /// <param name="data">字节数组</param>
                /// <param name="offset">偏移量</param>
                public static byte U08(byte[] data, uint offset)
                {
                    return data[offset];
                }

                /// <summary>
                /// 读16位整型
                /// </summary>
                /// <param name="data">字节数组</param>
                /// <param name="offset">偏移量</param>
                /// <param name="is_little_endian">true按大端排序，false按小端排序</param> 
                public static ushort U16(byte[] data, uint offset, bool is_little_endian)
                {
                    if (is_little_endian)
                    {
                        // true reads the first byte as the high byte, matching Write.U16: bytes
                        // 0x12, 0x34 give 0x1234.
                        return (ushort)(data[offset] << 8 | data[offset + 1]);
                    }
                    else
                    {
                        return (ushort)(data[offset + 1] << 8 | data[offset]);
                    }

                }

                /// <summary>
                /// 读32位整型
                /// </summary>
                /// <param name="data">字节数组</param>
                /// <param name="offset">偏移量</param>
                /// <param name="is_little_endian">true按大端排序，false按小端排序</param>
                public static uint U32(byte[] data, uint offset, bool is_little_endian)
                {
                    if (is_little_endian)
                    {
                        // true treats data[offset] as the most significant byte, which is the
                        // layout Write.U32 produces with true.
                        return (uint)data[offset] << 24 | (uint)data[offset + 1] << 16 | (uint)data[offset + 2] << 8 | data[offset + 3];
                    }
                    else
                    {
                        return (uint)data[offset + 3] << 24 | (uint)data[offset + 2] << 16 | (uint)data[offset + 1] << 8 | data[offset];
                    }
                }
            }

            #endregion
        }
    }
}
