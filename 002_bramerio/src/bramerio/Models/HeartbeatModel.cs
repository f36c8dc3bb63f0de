/*
 * Maps a snake_case heartbeat payload onto four properties: the nested user record, a debug flag,
 * a key string and an acknowledgement string.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class HeartbeatModel
    {
        UserInfoModel userinfo;
        bool isdebug;
        string key_userinfo;
        string heartbeatAck;

        [DataMember(Name = "user_info")]
        public UserInfoModel UserInfo
        {
            get
            {
                return userinfo;
            }

            set
            {
                userinfo = value;
            }
        }

        /// <summary>
        /// A payload without "is_debug" leaves IsDebug at false, the bool default.
        /// </summary>
        [DataMember(Name = "is_debug")]
        public bool IsDebug
        {
            get
            {
                return isdebug;
            }

            set
            {
                isdebug = value;
            }
        }

        [DataMember(Name = "key_user_info")]
        public string KeyUserInfo
        {
            get
            {
                return key_userinfo;
            }

            set
            {
                key_userinfo = value;
            }
        }

        /// <summary>
        /// Uses the same "heart_beat_ack" key as LoginModel.HeartbeatAck, so both payloads fill
        /// this value the same way.
        /// </summary>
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
    }
}
