using System;
using System.Text;
using IPLib;

namespace bramerio.Tests.Engine
{
    /// <summary>
    /// Builds packets as the driver hands them in: a 40-byte driver header, then the IP packet.
    /// </summary>
    static class Packets
    {
        public const uint SendPacket = 0x500;

        public static byte[] Driver(uint type, uint srcIP, ushort srcPort, uint dstIP, ushort dstPort, byte protocol, byte[] body)
        {
            var buff = new byte[40 + body.Length];
            Algorithm.Bytes.Write.U32(buff, 0, (uint)body.Length, false);
            Algorithm.Bytes.Write.U32(buff, 4, type, false);
            Algorithm.Bytes.Write.U32(buff, 20, srcIP, true);
            Algorithm.Bytes.Write.U16(buff, 24, srcPort);
            Algorithm.Bytes.Write.U32(buff, 26, dstIP, true);
            Algorithm.Bytes.Write.U16(buff, 30, dstPort);
            buff[32] = protocol;
            Array.Copy(body, 0, buff, 40, body.Length);
            return buff;
        }

        /// <summary>IPv4 header (checksums left 0) followed by the transport header and payload.</summary>
        public static byte[] IP(uint srcIP, uint dstIP, byte protocol, byte[] transport)
        {
            var ip = new byte[20 + transport.Length];
            ip[0] = 0x45;
            Algorithm.Bytes.Write.U16(ip, 2, (ushort)ip.Length);
            ip[8] = 64;
            ip[9] = protocol;
            Algorithm.Bytes.Write.U32(ip, 12, srcIP, true);
            Algorithm.Bytes.Write.U32(ip, 16, dstIP, true);
            Array.Copy(transport, 0, ip, 20, transport.Length);
            return ip;
        }

        public static byte[] Udp(ushort srcPort, ushort dstPort, byte[] payload)
        {
            var udp = new byte[8 + payload.Length];
            Algorithm.Bytes.Write.U16(udp, 0, srcPort);
            Algorithm.Bytes.Write.U16(udp, 2, dstPort);
            Algorithm.Bytes.Write.U16(udp, 4, (ushort)udp.Length);
            Array.Copy(payload, 0, udp, 8, payload.Length);
            return udp;
        }

        public static byte[] UdpFromDriver(string src, ushort srcPort, string dst, ushort dstPort, byte[] payload)
        {
            uint s = Algorithm.IPAddress.ToU32(src), d = Algorithm.IPAddress.ToU32(dst);
            return Driver(SendPacket, s, srcPort, d, dstPort, 17, IP(s, d, 17, Udp(srcPort, dstPort, payload)));
        }

        /// <summary>A DNS query for one A record.</summary>
        public static byte[] DnsQuery(ushort id, string domain)
        {
            var dns = new System.Collections.Generic.List<byte> { (byte)(id >> 8), (byte)id, 0x01, 0x00, 0, 1, 0, 0, 0, 0, 0, 0 };
            foreach (var label in domain.Split('.'))
            {
                dns.Add((byte)label.Length);
                dns.AddRange(Encoding.ASCII.GetBytes(label));
            }
            dns.AddRange(new byte[] { 0, 0, 1, 0, 1 });
            return dns.ToArray();
        }

        /// <summary>One's complement sum of 16-bit words; 0xFFFF over a block whose checksum is right.</summary>
        public static ushort Sum(byte[] data, int offset, int length, uint start = 0)
        {
            uint sum = start;
            for (int i = 0; i < length; i += 2)
            {
                sum += (uint)(data[offset + i] << 8 | (i + 1 < length ? data[offset + i + 1] : 0));
            }
            while (sum >> 16 != 0)
            {
                sum = (sum & 0xffff) + (sum >> 16);
            }
            return (ushort)sum;
        }

        /// <summary>Checks the IP header checksum and the UDP or TCP checksum of the IP packet at offset.</summary>
        public static bool ChecksumsHold(byte[] buff, int offset)
        {
            int ipLength = buff[offset + 2] << 8 | buff[offset + 3];
            if (Sum(buff, offset, 20) != 0xffff)
            {
                return false;
            }
            uint pseudo = Sum(buff, offset + 12, 8) + (uint)buff[offset + 9] + (uint)(ipLength - 20);
            return Sum(buff, offset + 20, ipLength - 20, pseudo) == 0xffff;
        }
    }
}
