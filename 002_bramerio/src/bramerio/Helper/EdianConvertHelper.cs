/*
 * Converts between dotted IPv4 strings and uint values and swaps integer byte order, all via
 * BitConverter, so results depend on host byte order.
 */
using System;
using System.Net;

namespace bramerio
{
    public class EdianConvertHelper
    {
        public static string Int2Dot(uint uIP, EdianType type = EdianType.little)
        {
            byte[] bytesIP = null;

            bytesIP = BitConverter.GetBytes(uIP);
            if (type == EdianType.little)
            {
                Array.Reverse(bytesIP);
            }

            return String.Format("{0}.{1}.{2}.{3}", bytesIP[0], bytesIP[1], bytesIP[2], bytesIP[3]);
        }

        public static uint Dot2Int(string sIP)
        {
            byte[] bytesIP = IPAddress.Parse(sIP).GetAddressBytes();
            Array.Reverse(bytesIP);
            return BitConverter.ToUInt32(bytesIP, 0);
        }

        /// <summary>
        /// Swaps the two bytes, e.g. 0x1234 becomes 0x3412.
        /// </summary>
        public static ushort UInt16Reverse(ushort value)
        {
            byte[] bytesValue = BitConverter.GetBytes(value);
            Array.Reverse(bytesValue);
            return BitConverter.ToUInt16(bytesValue, 0);
        }

        public static uint UInt32Reverse(uint value)
        {
            byte[] bytesValue = BitConverter.GetBytes(value);
            Array.Reverse(bytesValue);
            return BitConverter.ToUInt32(bytesValue, 0);
        }
    }
}
