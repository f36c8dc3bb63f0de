/*
 * Describes one tunnel as a device byte, a process id, a speed value, UDP and TCP ports, and three
 * addresses for entrance, transfer and exit, all bound to snake_case keys for data-contract
 * serialization.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class LineTunnelModel
    {
        private byte _dev;
        private int _pid;
        private int _limit;
        private ushort _udpport;
        private ushort _tcpport;

        private string entrance;
        private string transfer;
        private string exit;

        /// <summary>
        /// Dev is a byte, so it holds only 0 to 255.
        /// </summary>
        [DataMember(Name = "dev")]
        public byte Dev
        {
            get
            {
                return _dev;
            }

            set
            {
                _dev = value;
            }
        }

        [DataMember(Name = "pid")]
        public int Pid
        {
            get
            {
                return _pid;
            }

            set
            {
                _pid = value;
            }
        }

        /// <summary>
        /// Limit is bound to the "speed" key, not "limit".
        /// </summary>
        [DataMember(Name = "speed")]
        public int Limit
        {
            get
            {
                return _limit;
            }

            set
            {
                _limit = value;
            }
        }

        /// <summary>
        /// Both ports are ushort, covering 0 to 65535; an absent key leaves the port at 0.
        /// </summary>
        [DataMember(Name = "udp_port")]
        public ushort UdpPort
        {
            get
            {
                return _udpport;
            }

            set
            {
                _udpport = value;
            }
        }

        [DataMember(Name = "tcp_port")]
        public ushort TcpPort
        {
            get
            {
                return _tcpport;
            }

            set
            {
                _tcpport = value;
            }
        }
        /// <summary>
        /// Entrance and Transfer hold the "entrance_ip" and "transfer_ip" strings as given; nothing
        /// here checks their format.
        /// </summary>
        [DataMember(Name = "entrance_ip")]
        public string Entrance
        {
            get
            {
                return entrance;
            }

            set
            {
                entrance = value;
            }
        }

        [DataMember(Name = "transfer_ip")]
        public string Transfer
        {
            get
            {
                return transfer;
            }

            set
            {
                transfer = value;
            }
        }

        /// <summary>
        /// Export reads and writes the "exit_ip" key through the field named exit, so code refers
        /// to the exit address as Export.
        /// </summary>
        [DataMember(Name = "exit_ip")]
        public string Export
        {
            get
            {
                return exit;
            }

            set
            {
                exit = value;
            }
        }
    }
}
