/*
 * Data contract carrying one flag read from the need_password key.
 */
using System.Runtime.Serialization;



namespace bramerio
{
    [DataContract]
    public class PhonecodeModel
    {
       [DataMember(Name = "need_password")]
       public bool IsNeedPassword { get; set; }
    }
}
