/*
 * Data contract wrapping a single string token read from qr_token.
 */
using System;
using System.Runtime.Serialization;



namespace bramerio
{
    [DataContract]
    public class QRCodeTokenModel
    {
        [DataMember(Name = "qr_token")]
        public String Token { get; set; }
    }
}
