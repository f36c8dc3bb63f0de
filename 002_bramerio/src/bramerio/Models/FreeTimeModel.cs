/*
 * Wraps a single UserInfoModel under the "user_info" key, the same key HeartbeatModel and
 * LoginModel use for their user data.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class FreeTimeModel
    {
        UserInfoModel userinfo;

        [DataMember(Name = "user_info")]
        public UserInfoModel Userinfo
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
    }
}
