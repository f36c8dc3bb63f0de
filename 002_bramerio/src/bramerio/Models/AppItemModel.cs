/*
 * Carries one application entry as five string-based values that a DataContractSerializer or
 * DataContractJsonSerializer can read and write. No DataMember here sets Name, so each value is
 * stored under its property name, such as "ExcessAPPs" or "NickName".
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class AppItemModel
    {
        private string name;
        private string path;
        private string icon;
        private string[] excessAPPs;
        private string nickName;

        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        [DataMember]
        public string Path
        {
            get
            {
                return path;
            }

            set
            {
                path = value;
            }
        }

        [DataMember]
        public string Icon
        {
            get
            {
                return icon;
            }

            set
            {
                icon = value;
            }
        }

        [DataMember]
        public string[] ExcessAPPs
        {
            get
            {
                return excessAPPs;
            }

            set
            {
                excessAPPs = value;
            }
        }

        [DataMember]
        public string NickName
        {
            get
            {
                return nickName;
            }

            set
            {
                nickName = value;
            }
        }

        public AppItemModel()
        {
            // Starts ExcessAPPs as an empty array so a newly constructed item can be enumerated
            // without a null check. Data-contract deserialization skips constructors, so a payload
            // without ExcessAPPs still leaves it null.
            ExcessAPPs = new string[0];
        }
    }
}
