/*
 * Data contract of three boolean switches read from snake_case keys.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class SwitchModel
    {
        [DataMember(Name = "is_debug")]
        public bool EnableDebug { get; set; }

        /// <summary>
        /// Read from the all_udp key, so true here means all_udp was set.
        /// </summary>
        [DataMember(Name = "all_udp")]
        public bool DisableTCP { get; set; }

        [DataMember(Name = "legend_game")]
        public bool EnableLegend { get; set; }
    }
}
