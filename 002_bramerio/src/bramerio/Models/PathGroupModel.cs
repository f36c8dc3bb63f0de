/*
 * Data contract for a named group of paths, mapping snake_case JSON keys such as group_name and
 * path_list to PascalCase properties.
 */
using System.Runtime.Serialization;

namespace bramerio
{
    [DataContract]
    public class PathGroupModel
    {
        [DataMember(Name = "group_icon")]
        public string IconName { get; set; }

        [DataMember(Name = "group_name")]
        public string Name { get; set; }

        [DataMember(Name = "group_description")]
        public string Description { get; set; }

        /// <summary>
        /// Each element is a PathModel.
        /// </summary>
        [DataMember(Name = "path_list")]
        public PathModel[] Paths { get; set; }
    }
}
