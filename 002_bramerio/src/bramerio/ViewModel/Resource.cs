using System.IO;

namespace bramerio
{
    /// <summary>
    /// 资源
    /// </summary>
    internal static class Resource
    {
        /// <summary>
        /// 国家与区号列表（XML）
        /// </summary>
        public static string CountryList
        {
            get
            {
                using (var stream = typeof(Resource).Assembly.GetManifestResourceStream("bramerio.CountryList.xml"))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// 国内IP段，每行一段（取自加速内核的数据）
        /// </summary>
        public static string IPLib
        {
            get { return string.Join("\n", global::IPLib.IPSegmentHelpers.GetIPSegment()); }
        }
    }
}
