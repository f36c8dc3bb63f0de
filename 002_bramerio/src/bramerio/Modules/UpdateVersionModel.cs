/*
 * Data contract for an update-check reply, binding need_update and download_url keys to
 * properties, with the URL defaulting to an empty string.
 */
using System.Runtime.Serialization;

namespace bramerio {
    [DataContract]
    public class UpdateVersionModel {
        [DataMember(Name = "need_update")]
        public bool NeedUpdate { get; set; }
        [DataMember(Name = "download_url")]
        public string DownloadUrl { get; set; }

        public UpdateVersionModel() {
            DownloadUrl = string.Empty;
        }
    }

}
