/*
 * Reads the "sms_id" integer into Id; the setter's inequality check has the same effect as a plain
 * assignment.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class CheckPhoneVerificationCodeModel
    {
        int id;

        [DataMember(Name = "sms_id")]
        public int Id
        {
            get { return id; }
            set { if (id != value) id = value; }
        }
    }
}
