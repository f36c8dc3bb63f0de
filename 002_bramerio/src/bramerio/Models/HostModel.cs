/*
 * Describes one numbered entry that pairs a list of hosts with a list of processes and an exit
 * string, for data-contract serialization.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class HostModel
    {
        int id;
        string[] hosts;
        string[] apps;
        private string exit;

        [DataMember(Name = "id")]
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Property names differ from the wire keys: Hosts reads "host" and, further down,
        /// Applications reads "process".
        /// </summary>
        [DataMember(Name = "host")]
        public string[] Hosts
        {
            get
            {
                return hosts;
            }

            set
            {
                hosts = value;
            }
        }

        [DataMember(Name = "process")]
        public string[] Applications
        {
            get
            {
                return apps;
            }

            set
            {
                apps = value;
            }
        }

        [DataMember(Name = "exit")]
        public string Exit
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

        /// <summary>
        /// Exit starts empty rather than null for instances made with new. Deserialization bypasses
        /// this constructor, so a missing "exit" key yields null.
        /// </summary>
        public HostModel()
        {
            exit = "";
        }
    }
}
