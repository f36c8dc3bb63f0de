/*
 * Reads and writes unsigned 8-, 16- and 32-bit integers at a given offset in a byte array. The
 * readers take a flag that picks which end holds the most significant byte, and the writers always
 * store the most significant byte first. Callers must leave room for the full width after the
 * offset, or indexing throws IndexOutOfRangeException.
 */
using System;

namespace IPLib
{
    /// <summary>
    /// 字节助手
    /// </summary>
    public class BytesHelper
    {
        /// <summary>
        /// 从字节流中读取Int32
        /// </summary>
        /// <param name="data">数据包</param> 
        /// <param name="offset">数据偏移</param>
        /// <returns></returns>
        public static UInt32 ReadUInt32(Byte[] data, UInt32 offset, Boolean is_little_endian)
        {
            // When the flag is true, the byte at offset is most significant: bytes 01 02 03 04
            // give 0x01020304.
            if (is_little_endian)
                return ((UInt32)data[offset + 0] << 24 | (UInt32)data[offset + 1] << 16 | (UInt32)data[offset + 2] << 8 | (UInt32)data[offset + 3]);

            // Otherwise the order is reversed, so the same bytes give 0x04030201.
            return ((UInt32)data[offset + 3] << 24 | (UInt32)data[offset + 2] << 16 | (UInt32)data[offset + 1] << 8 | (UInt32)data[offset + 0]);
        }

        /// <summary>
        /// 从字节流中读取Int16
        /// </summary>
        /// <param name="data">数据包</param> 
        /// <param name="offset">数据偏移</param>
        /// <returns></returns>
        public static UInt16 ReadUInt16(Byte[] data, UInt32 offset, Boolean is_little_endian)
        {
            // With the flag true, bytes 12 34 give 0x1234; otherwise they give 0x3412.
            if (is_little_endian)
                return ((UInt16)(data[offset + 0] << 8 | data[offset + 1]));

            return ((UInt16)(data[offset + 1] << 8 | data[offset + 0]));
        }

        /// <summary>
        /// 从字节流中读取Int8
        /// </summary>
        /// <param name="data">数据包</param> 
        /// <param name="offset">数据偏移</param>
        /// <returns></returns>
        public static Byte ReadUInt8(Byte[] data, UInt32 offset)
        {
            return (data[offset]);
        }

        /// <summary>
        /// 写入Int32以大端序写入
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="value"></param>
        public static void WriteUInt32(Byte[] data, UInt32 offset, UInt32 value)
        { 
            // On a little-endian host, temp[0] is the least significant byte, so the reversed copy
            // writes 0x01020304 as 01 02 03 04.
            Byte[] temp = BitConverter.GetBytes(value);
            data[offset + 0] = temp[3];
            data[offset + 1] = temp[2];
            data[offset + 2] = temp[1];
            data[offset + 3] = temp[0];
        }

        /// <summary>
        /// 写入Int16以大端序写入
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="value"></param>
        public static void WriteUInt16(Byte[] data, UInt32 offset, UInt16 value)
        {
            // Same reversal as WriteUInt32, so on a little-endian host 0x1234 becomes 12 34.
            Byte[] temp = BitConverter.GetBytes(value);
            data[offset + 0] = temp[1];
            data[offset + 1] = temp[0];
        }

        /// <summary>
        /// 写入Int8
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="value"></param>
        public static void WriteUInt8(Byte[] data, UInt32 offset, Byte value)
        { 
            data[offset] = value;
        }
    }
}
