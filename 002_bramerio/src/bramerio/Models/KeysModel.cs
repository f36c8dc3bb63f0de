/*
 * Holds four strings under "user_info", "proxy_rule", "group_info" and "entrance_info", the same
 * keys LoginModel uses for its structured user, rule, group and entrance members. LoginModel
 * receives this object under "cache_keys".
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class KeysModel
    {
        string _userinfo;
        string _rulesinfo;
        string _pathinfo;
        string _entranceinfo;

        [DataMember(Name = "user_info")]
        public string UserInfo
        {
            get { return _userinfo; }
            set { _userinfo = value; }
        }

        /// <summary>
        /// RulesInfo reads "proxy_rule" and PathInfo reads "group_info", so these property names do
        /// not match their keys.
        /// </summary>
        [DataMember(Name = "proxy_rule")]
        public string RulesInfo
        {
            get { return _rulesinfo; }
            set { _rulesinfo = value; }
        }

        [DataMember(Name = "group_info")]
        public string PathInfo
        {
            get { return _pathinfo; }
            set { _pathinfo = value; }
        }

        [DataMember(Name = "entrance_info")]
        public string EntranceInfo
        {
            get { return _entranceinfo; }
            set { _entranceinfo = value; }
        }
    }
}
