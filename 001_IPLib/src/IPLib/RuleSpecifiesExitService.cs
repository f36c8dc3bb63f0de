/*
 * Keeps a static, process-wide map from a rule-group key to an exit IP, stored as the uint from
 * Algorithm.IPAddress.ToU32. Get returns 0 for keys without an address.
 */
using System.Collections.Concurrent;
using System.Net;

namespace IPLib
{
    public static class RuleSpecifiesExitService
    {
        private static ConcurrentDictionary<string,uint> Dic { get; set; } = new();

        public static void Add(string key, string ip)
        {
            // Blank or unparsable strings are ignored, so any earlier entry for the key stays as
            // it was.
            if(!string.IsNullOrWhiteSpace(ip) && IPAddress.TryParse(ip, out var _))
            {
                KLog.DEBUG($"规则组 {key} 指定出口IP：{ip}");
                if (Dic.ContainsKey(key))
                    Dic[key] = Algorithm.IPAddress.ToU32(ip);
                else Dic.TryAdd(key, Algorithm.IPAddress.ToU32(ip));
            }
        }

        public static uint Get(string key)
        {
            if (Dic.ContainsKey(key)) return Dic[key];
            return 0;
        }



    }
}
