/*
 * Data contract for a composite configuration that nests other models under one object: switch
 * flags, game and movie tunnels, loss settings, path groups and proxy rules. It also holds DNS and
 * entrance string lists and a TCP connection limit.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class StartSpeedModel
    {
        [DataMember(Name = "dns")]
        public string[] DNSList { get; set; }

        [DataMember(Name = "switch_list")]
        public SwitchModel Switch { get; set; }

        [DataMember(Name = "game_tunnel")]
        public LineTunnelModel GameTunnel { get; set; }

        [DataMember(Name = "movies_tunnel")]
        public LineTunnelModel MovieTunnel { get; set; }

        /// <summary>
        /// The property is named LostConfig but is read from the loss_config key.
        /// </summary>
        [DataMember(Name = "loss_config")]
        public LossConfigModel LostConfig { get; set; }

        [DataMember(Name = "group_info")]
        public PathGroupModel[] GroupInfo { get; set; }

        [DataMember(Name = "entrance_info")]
        public string[] Entrances { get; set; }

        [DataMember(Name = "proxy_rule")]
        public RulesModel Rules { get; set; }

        /// <summary>
        /// Stays 0 when max_tcp_connect is absent from the input.
        /// </summary>
        [DataMember(Name = "max_tcp_connect")]
        public int MaxTcpConnect { get; set; }

        /// <summary>
        /// This field and the two below are plain strings whose keys sit beside group_info,
        /// entrance_info and proxy_rule.
        /// </summary>
        [DataMember(Name = "key_group_info")]
        public string KeyPathInfo { get; set; }

        [DataMember(Name = "key_entrance_info")]
        public string KeyEntranceInfo { get; set; }

        [DataMember(Name = "key_proxy_rule")]
        public string KeyRulesInfo { get; set; }
    }
}
