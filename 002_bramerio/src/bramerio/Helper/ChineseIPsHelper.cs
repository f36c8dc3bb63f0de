/*
 * Builds IP ranges as "start|end" strings: a list parsed from a bundled text resource, or one
 * range from an address and subnet mask.
 */
using System;
using System.Collections.Generic;

namespace bramerio
{
    public class ChineseIPsHelper
    {
        static public List<string> GetIPSegment()
        {
            List<string> list = new List<string>();
            var arr = Resource.IPLib.Split(new char[] { '\r', '\n', ' ', '\t' });
            for (int i = 0; i < arr.Length; i++)
            {
                if (String.IsNullOrWhiteSpace(arr[i]))
                {
                    continue;
                }

                // Tokens like a-b, a,b or a|b all become "a|b"; tokens splitting into any other
                // number of parts are dropped.
                var subArr = arr[i].Split(new char[] { ',', '-', '|' });
                if (subArr.Length == 2)
                {
                    list.Add(subArr[0] + "|" + subArr[1]);
                }
            }
            return list;
        }

        public static string Convert(string host, string mask)
        {
            uint ipSegment = EdianConvertHelper.Dot2Int(host);
            uint ipMask = EdianConvertHelper.Dot2Int(mask);

            uint start = ipSegment & ipMask;
            uint end = ~ipMask | (start & ipMask);

            string strStart = EdianConvertHelper.Int2Dot(start, EdianType.little);
            string strEnd = EdianConvertHelper.Int2Dot(end, EdianType.little);
            return strStart + "|" + strEnd;
        }
    }
}
