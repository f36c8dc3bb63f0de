/*
 * Data contract describing one path: id, name, level and entrance address.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class PathModel
    {
        /// <summary>
        /// Shares the path_id key with PathLoadModel.Pid.
        /// </summary>
        [DataMember(Name="path_id")]
        public int Pid { get; set; }

        [DataMember(Name = "path_name")]
        public string Name { get; set; }

        [DataMember(Name = "level")]
        public int Level { get; set; }

        [DataMember(Name = "entrance_ip")]
        public string Entrance { get; set; }
    }
}
