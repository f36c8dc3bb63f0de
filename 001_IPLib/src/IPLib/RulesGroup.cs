/*
 * Matches connections and domains against an ordered list of rule items for one group type, and
 * caches each result by five-tuple. ConnectOrListen asks the items in insertion order, builds a
 * token from the first match and stores it under the quintet. QueryIPAddress reads that cache and
 * otherwise runs a fresh match with an empty application name. Domain queries stop at the first
 * matching item. The update methods visit every item and join the names of all that matched.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace IPLib
{
    /// <summary>
    /// 规则组
    /// </summary>
    public class RulesGroup : IRulesGroup
    {
        public RulesGroupType Type { get; private set; }
        /// <summary>
        /// The first inserted item that matches wins in Contains and QueryDomain.
        /// </summary>
        private List<RulesGroupItem> RulesList { get; set; }
        //连接池
        private ConcurrentDictionary<IPQuintetToken, IPConnectToken> ConnectDictionary { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type"></param>
        public RulesGroup(RulesGroupType type)
        {
            Type = type;
            RulesList = new();
            ConnectDictionary = new();
        }

        /// <summary>
        /// 建立连接、监听连接
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="ipQuintet"></param>
        public IPConnectToken ConnectOrListen(string applicationName, IPQuintetToken ipQuintet)
        {
            var token = Contains(applicationName, ipQuintet);
            // A new quintet is stored even when no rule matched (a null token). An existing entry
            // is overwritten only by a non-null token, so a later miss never erases an earlier
            // match.
            if (!ConnectDictionary.ContainsKey(ipQuintet))
                ConnectDictionary.TryAdd(ipQuintet, token);
            else if (token != null)
                ConnectDictionary[ipQuintet] = token;
            return token;
        }

        /// <summary>
        /// 是否符合域名规则
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public bool QueryDomain(string domain, ref string tag)
        {
            // Returns at the first matching item; tag is written only on a match, so on false the
            // caller's tag is left unchanged.
            foreach (var item in RulesList)
            {
                if (item.QueryDomain(domain))
                {
                    tag = item.Name;
                    KLog.DEBUG($"# {item.Name} # {domain}");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 查询连接池
        /// </summary>
        /// <param name="ipQuintet"></param>
        /// <returns></returns>
        public IPConnectToken? QueryIPAddress(IPQuintetToken ipQuintet)
        {
            // A cached entry is returned as is, null included. An unseen quintet is matched with
            // an empty application name, and ConnectOrListen caches that result.
            if (ConnectDictionary.ContainsKey(ipQuintet))
                return ConnectDictionary[ipQuintet];
            return ConnectOrListen("", ipQuintet);
        }


        /// <summary>
        /// 是否需要更新域名
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="cname"></param>
        /// <returns></returns>
        public string? ToUpdateDomain(string domain, string cname)
        {
            string? result = null;
            foreach (var item in RulesList)
            {
                // An item that already matches the domain also adds the cname to its own domain
                // set, so later lookups of the cname hit the same items.
                if (item.ToUpdateDomain(domain, cname))
                {
                    // Names of all matching items are joined with commas; for example, items "A"
                    // and "B" give "A,B". Null means no item matched.
                    if (string.IsNullOrWhiteSpace(result))
                        result = item.Name;
                    else
                        result += "," + item.Name;

                    KLog.DEBUG($"# {item.Name} to update domain : {domain} cname {cname}");
                }
            }
            return result;
        }

        public string? ToUpdateDomain(string domain, uint addr)
        {
            string? result = null;
            foreach (var item in RulesList)
            {
                // Each matching item also adds addr to its IP set, so connections to that address
                // match the same items.
                if (item.ToUpdateDomain(domain, addr))
                {
                    if (string.IsNullOrWhiteSpace(result))
                        result = item.Name;
                    else
                        result += "," + item.Name;

                    KLog.DEBUG($"# {item.Name} to update domain : {domain} a {Algorithm.IPAddress.ToDot(addr)}");
                }
            }
            return result;
        }

        /// <summary>
        /// 插入规则
        /// </summary>
        /// <param name="item"></param>
        public void InsertRulesItem(RulesGroupItem item)
        {
            // Items appended later are checked only after all earlier ones.
            RulesList.Add(item);
        }

        /// <summary>
        /// 是否包含在规则里
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="ipQuintet"></param>
        /// <returns></returns>
        private IPConnectToken? Contains(string applicationName, IPQuintetToken ipQuintet)
        {
            // The token comes from the first item whose application, protocol and destination-IP
            // checks pass.
            foreach (var item in RulesList)
            {
                if (item.Query(applicationName, ipQuintet.DstIP, ipQuintet.Protocol))
                {
                    KLog.Rules($"# {item.Name} [ {applicationName} ] # {ipQuintet}");
                    return new IPConnectToken(ipQuintet, applicationName, Type, item.Name);
                }
            }
            return null;
        }
    }
}
