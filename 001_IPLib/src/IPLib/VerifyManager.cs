/*
 * Checks run on raw packet buffers. IpPacket accepts only IPv4 TCP, UDP or ICMP packets whose
 * header is exactly 20 bytes and whose total-length field matches ip_len. DnsPacket accepts simple
 * DNS queries and responses over UDP. LegelIPSegment validates address, wildcard and range
 * strings.
 */
using System;
using System.Net;

namespace IPLib
{
    public class VerifyManager
    {
        public static bool IpPacket(byte[] raw_data, uint offset, uint ip_len)
        {
            if (CONSTANTS.HEADER_LENGTH.IP > ip_len)
            {
                return false;
            }

            if (CONSTANTS.IP_VERSION.IPv4 != IPv4.IP_VERSION(raw_data[offset + 0]))
            {
                return false;
            }

            if (CONSTANTS.HEADER_LENGTH.IP != IPv4.IP_HEADER_LENGTH(raw_data[offset + 0]))
            {
                return false;
            }

            byte ip_protocol = raw_data[9 + offset];

            if (CONSTANTS.PROTOCOL.TCP != ip_protocol
                && CONSTANTS.PROTOCOL.UDP != ip_protocol
                && CONSTANTS.PROTOCOL.ICMP != ip_protocol)
            {
                return false;
            }

            // Bytes 2-3 of the IP header hold the total length, which must equal ip_len exactly.
            if (ip_len != BytesHelper.ReadUInt16(raw_data, offset + 2, true))
            {
                return false;
            }

            return true;
        }

        public static bool DnsPacket(byte[] raw_data, uint offset, uint ip_len)
        {
            if (BytesHelper.ReadUInt8(raw_data, 9 + offset) != CONSTANTS.PROTOCOL.UDP)
            {
                return false;
            }

            // 40 = a 20-byte IP header + an 8-byte UDP header + a 12-byte DNS header. All offsets
            // below assume that layout: ports at 20 and 22, DNS flags at 30, and the question,
            // answer, authority and additional counts at 32, 34, 36 and 38.
            if (40 > ip_len)
            {
                return false;
            }

            ushort flags = BytesHelper.ReadUInt16(raw_data, offset + 30, true);

            // qr is true for a query (QR bit 0). A query must go to port 53 and carry exactly one
            // question. A response must come from port 53, have RCODE 0, and have at most 50
            // records in its answer, authority and additional sections.
            bool qr = IPv4.DNS_FLAGS_QR(flags) == 0;

            if (qr && CONSTANTS.PORT.DNS != BytesHelper.ReadUInt16(raw_data, offset + 22, true))
            {
                return false;
            }

            if (!qr && CONSTANTS.PORT.DNS != BytesHelper.ReadUInt16(raw_data, offset + 20, true))
            {
                return false;
            }

            if (IPv4.DNS_FLAGS_OPCODE(flags) != 0)
            {
                return false;
            }

            if (IPv4.DNS_FLAGS_TC(flags) != 0)
            {
                return false;
            }

            if (!qr && IPv4.DNS_FLAGS_RCODE(flags) != 0)
            {
                return false;
            }

            if (qr && 1 != BytesHelper.ReadUInt16(raw_data, offset + 32, true))
            {
                return false;
            }

            if (!qr && BytesHelper.ReadUInt16(raw_data, offset + 34, true) > 50)
            {
                return false;
            }

            if (!qr && BytesHelper.ReadUInt16(raw_data, offset + 38, true) > 50)
            {
                return false;
            }

            if (!qr && BytesHelper.ReadUInt16(raw_data, offset + 36, true) > 50)
            {
                return false;
            }


            return true;
        }

        public static bool LegelIPSegment(string value)
        {
            var segment = value.Split(new char[] { '-', ',', '|' });
            if (2 == segment.Length)
            {
                if (value.IndexOf("*") >= 0)
                {
                    return false;
                }

                return LegelIPSegment(segment[0]) && LegelIPSegment(segment[1]);
            }

            if (1 != segment.Length)
            {
                return false;
            }

            if (value.IndexOf("*") >= 0)
            {
                return LegelIPSegment(value.Replace("*","0"));
            }

            IPAddress address;
            if (IPAddress.TryParse(value, out address))
            {
                return true;
            }

            return false;
        }
    }
}
