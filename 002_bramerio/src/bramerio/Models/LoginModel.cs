/*
 * Collects the whole login response into one object: an acknowledgement string, feature switches,
 * the user record, path groups, entrance addresses, ports, proxy rules, load lists, a set of keys
 * and a token. Each property is bound to a snake_case key, and the nested members are themselves
 * data contracts deserialized in the same pass. Members absent from the payload stay null, so
 * callers reading nested values must check them first.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class LoginModel
    {
        private string heartbeatAck;
        private LoginSwitchModel loginSwitchModel;
        private UserInfoModel userInfoModel;
        private PathGroupModel[] pathGroupModels;
        private string[] entrances;
        PortsModel ports;
        RulesModel rulesModel;
        LoadModel[] loads;
        private KeysModel keysModel;
        private string token;

        [DataMember(Name = "heart_beat_ack")]
        public string HeartbeatAck
        {
            get
            {
                return heartbeatAck;
            }

            set
            {
                heartbeatAck = value;
            }
        }

        [DataMember(Name = "switch_list")]
        public LoginSwitchModel Switch
        {
            get
            {
                return loginSwitchModel;
            }

            set
            {
                loginSwitchModel = value;
            }
        }

        [DataMember(Name = "user_info")]
        public UserInfoModel UserInfo
        {
            get
            {
                return userInfoModel;
            }

            set
            {
                userInfoModel = value;
            }
        }

        /// <summary>
        /// GroupInfo is an array of PathGroupModel read from "group_info"; KeysModel uses the same
        /// key for a plain string.
        /// </summary>
        [DataMember(Name = "group_info")]
        public PathGroupModel[] GroupInfo
        {
            get
            {
                return pathGroupModels;
            }

            set
            {
                pathGroupModels = value;
            }
        }

        /// <summary>
        /// Entrances is a plain string array here, while KeysModel stores a single string under the
        /// same "entrance_info" key.
        /// </summary>
        [DataMember(Name = "entrance_info")]
        public string[] Entrances
        {
            get
            {
                return entrances;
            }

            set
            {
                entrances = value;
            }
        }

        [DataMember(Name = "ports")]
        public PortsModel Ports
        {
            get
            {
                return ports;
            }

            set
            {
                ports = value;
            }
        }

        [DataMember(Name = "proxy_rule")]
        public RulesModel Rules
        {
            get
            {
                return rulesModel;
            }

            set
            {
                rulesModel = value;
            }
        }

        /// <summary>
        /// Loads is an array of LoadModel, each wrapping its own PathLoadModel array, so load data
        /// is two levels deep.
        /// </summary>
        [DataMember(Name = "load_info")]
        public LoadModel[] Loads
        {
            get
            {
                return loads;
            }

            set
            {
                loads = value;
            }
        }

        [DataMember(Name = "cache_keys")]
        public KeysModel Keys
        {
            get
            {
                return keysModel;
            }

            set
            {
                keysModel = value;
            }
        }

        [DataMember(Name = "token")]
        public string Token
        {
            get
            {
                return token;
            }

            set
            {
                token = value;
            }
        }

    }

    /// <summary>
    /// Holds the login switches. Although its key in LoginModel is "switch_list", it is a single
    /// object, not an array. It has one flag read from "invite_open", which defaults to false when
    /// absent.
    /// </summary>
    [DataContract]
    public class LoginSwitchModel
    {
        bool invite_open;

        [DataMember(Name = "invite_open")]
        public bool InviteOpen
        {
            get
            {
                return invite_open;
            }

            set
            {
                invite_open = value;
            }
        }
    }
}
