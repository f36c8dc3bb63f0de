/*
 * Data contract grouping seven HostModel arrays under proxy rule keys: black list, big flow, game
 * and white list, with exit variants for the last three.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class RulesModel
    {
        [DataMember(Name = "black_list")]
        public HostModel[] Blacks { get; set; }

        [DataMember(Name = "big_flow")]
        public HostModel[] BigFlow { get; set; }
        
        [DataMember(Name = "game")]
        public HostModel[] Games { get; set; }

        /// <summary>
        /// The property name OtherWhites differs from its key; the serializer uses the key
        /// white_list.
        /// </summary>
        [DataMember(Name = "white_list")]
        public HostModel[] OtherWhites { get; set; }

        [DataMember(Name = "big_flow_exit")]
        public HostModel[] BigFlowExit { get; set; }

        [DataMember(Name = "game_exit")]
        public HostModel[] GamesExit { get; set; }

        [DataMember(Name = "white_list_exit")]
        public HostModel[] WhitesExit { get; set; }
    }
}
