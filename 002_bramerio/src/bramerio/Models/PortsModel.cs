/*
 * Data contract holding two port number arrays, TCP from tcp_ports and UDP from udp_ports.
 */
using System.Runtime.Serialization;



namespace bramerio
{
    [DataContract]
    public class PortsModel
    {
        [DataMember(Name = "tcp_ports")]
        public int[] TCPs { get; set; }

        [DataMember(Name = "udp_ports")]
        public int[] UDPs { get; set; }
    }
}
