/*
 * Key made of a port and a protocol byte, with value equality for use in hashed collections.
 */
using System;


namespace IPLib
{
    public class PortProtocolToken
    {
        public UInt16 Port { get; set; }
        public byte Protocol { get; set; }
        public PortProtocolToken(UInt16 port, byte protocol)
        {
            Port = port;
            Protocol = protocol;
        }

        public override int GetHashCode()
        {
            // Port fills the bits above the low 8, so each pair hashes distinctly: port 80 with
            // protocol 6 gives 80*256+6 = 20486.
            return (int)(Port << 8 | Protocol);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Exact type check, so an instance of a subclass never equals a PortProtocolToken.
            if (obj.GetType() != typeof(PortProtocolToken))
            {
                return false;
            }
            PortProtocolToken token = obj as PortProtocolToken;
            if (Port != token.Port)
            {
                return false;
            }
            if (Protocol != token.Protocol)
            {
                return false;
            }

            return true;
        }
    }
}
