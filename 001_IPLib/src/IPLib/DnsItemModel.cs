/*
 * Data contracts for one DNS record, serialized under snake_case member names: domain, server, a
 * proxy flag, an array of host/type pairs, a tag and a creation time.
 */
using System;
using System.Runtime.Serialization;

namespace IPLib
{
    [DataContract]
    public class DnsItemModel
    {
        [DataMember(Name = "domain")]
        public string Domain { get; set; }

        [DataMember(Name = "dns_server")]
        public string DnsServer { get; set; }

        [DataMember(Name = "dns_proxy")]
        public bool DnsProxy { get; set; }

        [DataMember(Name = "parse_dns_list")]
        public DnsParseItemModel[] ParseList { get; set; }

        [DataMember(Name = "timestamp")]
        public string Timestamp { get; set; }

        [DataMember(Name = "tag")]
        public string Tag { get; set; }

        public DnsItemModel()
        {
            // Stores whole Unix seconds as text; Convert.ToInt64 rounds the fractional seconds to
            // the nearest integer, so 1700000000.6 becomes "1700000001".
            Timestamp = $"{Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds)}";
        }
    }

    [DataContract]
    public class DnsParseItemModel
    {
        [DataMember(Name = "host")]
        public string Host { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }
    }
}
