/*
 * Converts host and mask pairs into dotted "start-end" ranges, the range form that
 * IPAddressTree.Insert accepts. GetIPSegment applies this to every non-blank "host,mask" entry in
 * Data.IP_CNS.
 */
using System; 
using System.Collections.Generic;

namespace IPLib
{
    public class IPSegmentHelpers
    {
        /// <summary>
        /// 获取国内IP段
        /// </summary>
        /// <returns></returns>
        public static String[] GetIPSegment()
        {
            List<String> result = new List<String>();

            foreach (String cns in Data.IP_CNS)
            {
                if (!String.IsNullOrWhiteSpace(cns))
                {
                    var chunks = cns.Split(',');
                    result.Add(Convert(chunks[0], chunks[1]));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// 转换为IP段
        /// </summary>
        /// <param name="host"></param>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static String Convert(String host, String mask)
        {
            var hostValue = IPv4.Dot2Int(host);
            var maskValue = IPv4.Dot2Int(mask);

            var begin = hostValue & maskValue;

            var end = (~maskValue) | (begin & maskValue);

            return IPv4.Int2Dot(begin) + "-" + IPv4.Int2Dot(end);
        }

        public static String Int2Dot(UInt32 value)
        {
            Byte[] arr = BitConverter.GetBytes(value);
            return String.Format("{0}.{1}.{2}.{3}", arr[3], arr[2], arr[1], arr[0]);
        }
    }
}
