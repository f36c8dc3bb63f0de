/*
 * Generic envelope for a JSON reply, holding a code, a message and a payload of type Property,
 * mapped for DataContract serialization.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class ResponseModel<Property>
    {
        private int _code;
        private string _message;
        private Property _data;
        
        /// <summary>
        /// On the wire the keys are the lower-case code, msg and data, and Msg stores its value in
        /// the _message field.
        /// </summary>
        [DataMember(Name = "code")]
        public int Code 
        {
            get { return _code; }
            set { _code = value; }
        }
        [DataMember(Name = "msg")]
        public string Msg 
        {
            get { return _message; }
            set { _message = value; }
        }
        [DataMember(Name = "data")]
        public Property Data 
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
