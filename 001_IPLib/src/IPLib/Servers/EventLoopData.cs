/*
 * Carries one packet through the event loop: a private copy of the driver buffer, the quintet
 * parsed from its leading header, the processing stage, a log and routing hints. The copy
 * constructor makes an independent buffer, quintet and log, which lets the services fan one packet
 * out into several rewritten copies.
 */
namespace IPLib
{
    public class EventLoopData
    {
        public byte[] Buff;
        public IPQuintetToken IPQuintet;
        public EventLoopType Type;
        public PortProtocolToken ReceivePortProtocolToken { get; set; }
        public EventLoopDataLog Log;
        public uint IPPacketLength;
        public uint IPStartingOffset;
        public uint PacketType;
        public LineTunnelType TunnelType;
        public uint Exit;

        /// <summary>
        /// Copies from offset, so later rewrites never touch the caller's buffer. IPPacketLength is
        /// everything after the leading header, and PacketType is read little-endian at offset 4.
        /// </summary>
        public EventLoopData(EventLoopType type, byte[] buff, int offset, int bytes)
        {
            Type = type;
            Buff = new byte[bytes];
            System.Array.Copy(buff, offset, Buff, 0, bytes);

            IPQuintet = ParseIPQuintetTokenWithRawData(Buff);
            Log = new EventLoopDataLog($"{IPQuintet}");

            IPPacketLength = (uint)(Buff.Length - CONSTANTS.HEADER_LENGTH.USER_PACKET);
            IPStartingOffset = CONSTANTS.HEADER_LENGTH.USER_PACKET;
            PacketType = Algorithm.Bytes.Read.U32(Buff, 4, false);
            TunnelType = LineTunnelType.MOVIE;
        }

        /// <summary>
        /// Leaves Buff and IPQuintet unset, so such an instance cannot be handed to the copy
        /// constructor, which reads e.Buff.Length.
        /// </summary>
        public EventLoopData(EventLoopType type)
        {
            Type = type;
            Log = new EventLoopDataLog();
            TunnelType = LineTunnelType.MOVIE;
        }

        /// <summary>
        /// ReceivePortProtocolToken is not carried over to the copy.
        /// </summary>
        public EventLoopData(EventLoopData e)
        {
            Type = e.Type;
            Buff = new byte[e.Buff.Length];
            System.Array.Copy(e.Buff, Buff, e.Buff.Length);
            TunnelType = e.TunnelType;
            IPQuintet = new IPQuintetToken(e.IPQuintet);
            PacketType = e.PacketType;
            IPPacketLength = e.IPPacketLength;
            IPStartingOffset = e.IPStartingOffset;
            Log = new EventLoopDataLog(e.Log.ToString());
            Exit = e.Exit;
        }

        /// <summary>
        /// Reads big-endian from the leading header: addresses at 20 and 26, ports at 24 and 30,
        /// protocol at 32. For ICMP (protocol 1), both ports are forced to 0.
        /// </summary>
        private static IPQuintetToken ParseIPQuintetTokenWithRawData(byte[] buff)
        {
            IPQuintetToken iPQuintet = new IPQuintetToken();
            iPQuintet.SrcIP = Algorithm.Bytes.Read.U32(buff, 20, true);
            iPQuintet.DstIP = Algorithm.Bytes.Read.U32(buff, 26, true);
            iPQuintet.SrcPort = Algorithm.Bytes.Read.U16(buff, 24, true);
            iPQuintet.DstPort = Algorithm.Bytes.Read.U16(buff, 30, true);
            iPQuintet.Protocol = Algorithm.Bytes.Read.U08(buff, 32);

            if (iPQuintet.Protocol == 1)
            {
                iPQuintet.SrcPort = 0;
                iPQuintet.DstPort = 0;
            }
            return iPQuintet;
        }
    }

    public class EventLoopMothed
    {
        public EventLoopMothedDelegate Mothed;
        public EventLoopType Type;
        public EventLoopLevel Level;
        public string Tag;
        public EventLoopMothed(EventLoopType type, EventLoopLevel level, EventLoopMothedDelegate mothed, string tag)
        {
            Mothed = mothed;
            Type = type;
            Level = level;
            Tag = tag;
        }
    }
}
