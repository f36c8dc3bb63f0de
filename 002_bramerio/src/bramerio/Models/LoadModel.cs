/*
 * Wraps an array of PathLoadModel under "path_list". LoginModel holds an array of these under
 * "load_info", giving a list of lists.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class LoadModel
    {
        private PathLoadModel[] paths;

        [DataMember(Name = "path_list")]
        public PathLoadModel[] Paths
        {
            get
            {
                return paths;
            }

            set
            {
                paths = value;
            }
        }
    }
}
