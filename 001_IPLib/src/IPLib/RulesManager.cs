/*
 * Routes rule questions across an ordered list of rule groups. Connection and domain lookups stop
 * at the first group that answers. When none does, they fall back to fixed defaults: BLACK for
 * addresses and GAME for domains, with the tag "unknow". The update methods instead let every
 * group learn a resolved cname or address, and return a readable summary of all groups that did.
 * Apps holds an optional set of process names from the caller.
 */
using System;
using System.Collections.Generic;

namespace IPLib
{
    public class RulesManager
    {
        public HashSet<string>? Apps { get; private set; }
        //规则组
        private List<IRulesGroup> RulesGroupList { get; set; }

        public RulesManager(List<IRulesGroup> rulesGroups, string[]? apps)
        {
            RulesGroupList = rulesGroups;
            // Apps stays null when apps is null or empty, so readers must check for null.
            if (apps != null && apps.Length > 0)
                Apps = new HashSet<string>(apps);
        }

        /// <summary>
        /// 建立连接、监听连接
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="ipQuintet"></param>
        public IPConnectToken? ConnectOrListen(string applicationName, IPQuintetToken ipQuintet)
        {
            // Every group visited stores the quintet in its own pool, including groups that miss.
            // The loop stops at the first group that returns a token.
            foreach (var item in RulesGroupList)
            {
                var token = item.ConnectOrListen(applicationName, ipQuintet);
                if (token != null)
                    return token;
            }
            return null;
        }

        /// <summary>
        /// 查询规则
        /// </summary>
        /// <param name="ipQuintet"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public RulesGroupType Query(IPQuintetToken ipQuintet,ref string tag)
        {
            // QueryIPAddress may itself run the rule match, so a first query also fills group
            // caches.
            foreach (var item in RulesGroupList)
            {
                var token = item.QueryIPAddress(ipQuintet);
                if (token != null)
                {
                    tag = token.Belong;
                    return item.Type;
                }
            }
            // An address no group claims is classed as BLACK, while an unknown domain below is
            // classed as GAME; both report the tag "unknow".
            KLog.DEBUG($"# unknow # {ipQuintet}");
            tag = "unknow";
            return RulesGroupType.BLACK;
        }



        /// <summary>
        /// 查询规则
        /// </summary>
        /// <param name="ipQuintet"></param>
        /// <returns></returns>
        public RulesGroupType Query(IPQuintetToken ipQuintet)
        {
            // For callers that do not need the tag; the empty string is overwritten on every path.
            var tag = "";
            return Query(ipQuintet, ref tag);
        }

        /// <summary>
        /// 是否符合域名规则
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public RulesGroupType QueryDomain(string domain, ref string tag)
        {
            foreach (var item in RulesGroupList)
            {
                // A group writes tag only on a match; the fallback below sets it otherwise.
                if (item.QueryDomain(domain, ref tag))
                    return item.Type;
            }
            tag = "unknow";
            KLog.DEBUG($"# unknow # {domain}");
            return RulesGroupType.GAME;
        }

        /// <summary>
        /// 是否符合域名规则
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public RulesGroupType QueryDomain(string domain)
        {
            var tag = "";
            return QueryDomain(domain, ref tag);
        }


        /// <summary>
        /// 是否需要更新域名
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="cname"></param>
        /// <returns></returns>
        public string ToUpdateDomain(string domain, string cname)
        {
            string? result = null;
            foreach (var item in RulesGroupList)
            {
                // Every group is called, not just the first match, because each matching group
                // also records the cname.
                var tag = item.ToUpdateDomain(domain, cname);
                if(!string.IsNullOrWhiteSpace(tag))
                {
                    // Example: a GAME group returning "A,B" gives " [ GAME | A,B ]", with a
                    // leading space because result starts null; each further hit appends another
                    // bracket.
                    result = $"{result} [ {item.Type} | {tag} ]";
                }
            }
            // Returns "UNKNOW" when no group learned the name, so the result is never null.
            if (string.IsNullOrWhiteSpace(result))
                result = $"UNKNOW";
            return result;
        }

        /// <summary>
        /// 是否需要更新域名
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="addr"></param>
        /// <returns></returns>
        public string ToUpdateDomain(string domain, uint addr)
        {
            string? result = null;
            foreach (var item in RulesGroupList)
            {
                // Same pattern for a resolved address: each matching group adds it to its IP set.
                var tag = item.ToUpdateDomain(domain, addr);
                if (!string.IsNullOrWhiteSpace(tag))
                {
                    result = $"{result} [ {item.Type} | {tag} ]";
                }
            }
            if (string.IsNullOrWhiteSpace(result))
                result = $"UNKNOW";
            return result;
        }
    }
}
