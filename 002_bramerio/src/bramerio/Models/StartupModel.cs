/*
 * Data contract with an UpdateVersionModel under version and a string array of domains under
 * api_domain_list.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class StartupModel
    {
        [DataMember(Name = "version")]
        public UpdateVersionModel Version { get; set; }

        [DataMember(Name = "api_domain_list")]
        public string[] DomainList { get; set; }
    }
}
