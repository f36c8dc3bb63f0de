using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace bramerio
{
    [DataContract]
    public class ResponseModel<Property>
    {
        private int _code;
        private string _message;
        private Property _data;
        
        [DataMember(Name = "code")]
        public int Code 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _code; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _code = value; }
        }
        [DataMember(Name = "msg")]
        public string Msg 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _message; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _message = value; }
        }
        [DataMember(Name = "data")]
        public Property Data 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _data; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _data = value; }
        }
    }
}
