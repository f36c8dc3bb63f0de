/*
 * Data contract that pairs a path id with a load value and an integer delay.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class PathLoadModel
    {
        [DataMember(Name = "path_id")]
        public int Pid { get; set; }

        [DataMember(Name = "load_value")]
        public double Load { get; set; }

        [DataMember(Name = "b_delay")]
        public int Delay { get; set; }
    }
}
