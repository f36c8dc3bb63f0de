/*
 * Data contract carrying the timestamp as a string, not a numeric or date type.
 */
using System;
using System.Runtime.Serialization;



namespace bramerio
{
    [DataContract]
    public class TimestampModel
    {
        [DataMember(Name = "timestamp")]
        public String Timestamp { get; set; }
    }
}
