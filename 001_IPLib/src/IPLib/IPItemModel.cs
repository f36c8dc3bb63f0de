/*
 * Per-destination counter that DebuguploadHelper creates and updates, serialized with snake_case
 * names; Timestamp marks creation and moves forward with each later packet.
 */
using System;
using System.Runtime.Serialization;

namespace IPLib
{
    [DataContract]
    public class IPItemModel
    {
        [DataMember(Name = "ip")]
        public string IP { get; set; }

        [DataMember(Name = "protocol")]
        public string Protocol { get; set; }

        [DataMember(Name = "port")]
        public int Port { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "is_proxy")]
        public bool IsProxy { get; set; }

        /// <summary>
        /// Set to 1 on creation and raised by one per later packet; PacketBytes adds up the ipLen
        /// values passed in.
        /// </summary>
        [DataMember(Name = "packet_count")]
        public int PacketCount { get; set; }

        [DataMember(Name = "packet_bytes")]
        public int PacketBytes { get; set; }

        [DataMember(Name = "tag")]
        public string Tag { get; set; }

        [DataMember(Name = "timestamp")]
        public string Timestamp { get; set; }

        public IPItemModel()
        {
            Timestamp = $"{Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds)}";
        }

        /// <summary>
        /// Called for each repeated packet, so Timestamp shows the last time the entry was seen, in
        /// the constructor's Unix-seconds format.
        /// </summary>
        public void UpdateTimestamp()
        {
            Timestamp = $"{Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds)}";
        }
    }
}
