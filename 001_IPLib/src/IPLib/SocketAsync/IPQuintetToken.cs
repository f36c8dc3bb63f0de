using System;


namespace IPLib
{
    /// <summary>
    /// IP五元组
    /// </summary>
    public class IPQuintetToken
    {
        public UInt32 SrcIP { get; set; }
        public UInt16 SrcPort { get; set; }
        public UInt32 DstIP { get; set; }
        public UInt16 DstPort { get; set; }
        public byte Protocol { get; set; }

        public IPQuintetToken()
        {
        }

        public IPQuintetToken(IPQuintetToken token)
            : this(token.SrcIP, token.SrcPort, token.DstIP, token.DstPort, token.Protocol)
        {
        }

        public IPQuintetToken(UInt32 srcIP, UInt16 srcPort, UInt32 dstIP, UInt16 dstPort, byte protocol)
        {
            SrcIP = srcIP;
            SrcPort = srcPort;
            DstIP = dstIP;
            DstPort = dstPort;
            Protocol = protocol;
        }

        public override int GetHashCode()
        {
            return (int)(SrcIP ^ DstIP ^ ((UInt32)SrcPort << 16 | DstPort) ^ Protocol);
        }

        public override bool Equals(object obj)
        {
            IPQuintetToken token = obj as IPQuintetToken;
            if (token == null)
            {
                return false;
            }

            return SrcIP == token.SrcIP && SrcPort == token.SrcPort && DstIP == token.DstIP
                && DstPort == token.DstPort && Protocol == token.Protocol;
        }

        public override string ToString()
        {
            return $"{Algorithm.IPAddress.ToProtocol(Protocol)} {Algorithm.IPAddress.ToDot(SrcIP)}:{SrcPort} -> {Algorithm.IPAddress.ToDot(DstIP)}:{DstPort}";
        }
    }
}
