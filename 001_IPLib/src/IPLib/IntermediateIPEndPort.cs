/*
 * Quintet of a relay connection, tagged with the rule group and tag it matched.
 */
using System;

namespace IPLib
{
    //中转节点
    public class IntermediateIPEndPort : IPQuintetToken
    {      
        public RulesGroupType Type { get; set; }
        public string Tag { get; set; }

        public IntermediateIPEndPort()
        {

        }

        public IntermediateIPEndPort(uint srcIP, ushort srcPort, uint dstIP, ushort dstPort, byte protocol,  RulesGroupType type,string tag)
            : base(srcIP, srcPort, dstIP, dstPort, protocol)
        {
            Type = type;
            Tag = tag;
        }

        /// <summary>
        /// Equality and hashing defer to the base quintet, so Type and Tag are ignored: two nodes
        /// with the same five fields but different tags compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
