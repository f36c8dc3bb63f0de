/*
 * Data contract for a user account reply; each property is bound through DataMember to a
 * snake_case key such as uid, expire_date or free_time.
 */
using System.Runtime.Serialization;

namespace bramerio {
    [DataContract]
    public class UserInfoModel {
        [DataMember(Name = "uid")]
        public int Uid { get; set; }
        [DataMember(Name = "nickname")]
        public string Nickname { get; set; }
        [DataMember(Name = "product_name")]
        public string ProductName { get; set; }
        /// <summary>
        /// Kept as raw text, so nothing in this type parses it into a date.
        /// </summary>
        [DataMember(Name = "expire_date")]
        public string ExpireDate { get; set; }
        [DataMember(Name = "is_expire")]
        public bool IsExpire { get; set; }
        [DataMember(Name = "free_trial")]
        public bool FreeTrial { get; set; }
        [DataMember(Name = "free_time")]
        public int FreeTime { get; set; }
    }
}
