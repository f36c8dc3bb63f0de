/*
 * One named rule: a set of process names, a domain tree and an IP tree, plus a UDP-only flag, all
 * sharing one RulesType. The Insert methods fill the sets, and InsertHosts sorts each host string
 * into an IP range or a domain. Query checks the application, then the protocol, then the
 * destination address; QueryDomain checks domains only. ToUpdateDomain grows the sets from DNS
 * answers: when a queried domain already matches, its cname or address is added, so traffic to it
 * matches too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IPLib
{
    /// <summary>
    /// 规则组
    /// </summary>
    public class RulesGroupItem
    {
        private HashSet<string> Applications { get; set; }   //进程集合
        private DomainsTree Domains { get; set; }            //域名集合
        private IPAddressTree IPAddress { get; set; }        //IP地址集合

        /// <summary>
        /// Passed unchanged to every DomainsTree and IPAddressTree insert and query.
        /// </summary>
        private RulesType Type { get; set; }
        private bool IsUdpProtocol { get; set; }
        /// <summary>
        /// Starts true, so a rule with no application entries applies to every process.
        /// </summary>
        private bool IsWholeApplication { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// 规则构造函数
        /// </summary>
        /// <param name="type"></param>
        /// <param name="tag"></param>
        /// <param name="isUdpProtocol"></param>
        public RulesGroupItem(RulesType type, string tag, bool isUdpProtocol = false)
        {
            KLog.DEBUG($"创建规则组 # {tag} #");
            IsUdpProtocol = isUdpProtocol;
            Applications = new();
            Domains = new();
            IPAddress = new();

            Type = type;
            IsWholeApplication = true;
            Name = tag;
        }

        /// <summary>
        /// 插入应用程序集合
        /// </summary>
        /// <param name="value"></param>
        public void InsertApplication(string value)
        {
            // "*" sets the flag back to true but keeps names already added; any other value turns
            // the flag off. With "foo.exe" then "*" the rule matches every process; with "*" then
            // "foo.exe" it matches only foo.
            if (value == "*") IsWholeApplication = true;
            else
            {
                IsWholeApplication = false;
                // Names are stored as lower-case file names without extension, e.g.
                // "C:\Games\Foo.EXE" becomes "foo". Query compares exactly, so callers must pass
                // names in that form.
                Applications.Add(Path.GetFileNameWithoutExtension(value).ToLower());
            }
        }

        /// <summary>
        /// 插入域名集合
        /// </summary>
        /// <param name="value"></param>
        public void InsertDomain(string value)
        {
            Domains.Insert(value, Type);
        }

        /// <summary>
        /// 插入IP地址集合
        /// </summary>
        /// <param name="value"></param>
        public void InsertIPAddress(string value)
        {
            IPAddress.Insert(value, Type);
        }

        /// <summary>
        /// 插入IP地址集合
        /// </summary>
        /// <param name="value"></param>
        public void InsertIPAddress(uint value)
        {
            IPAddress.Insert(value, Type);
        }

        /// <summary>
        /// 插入应用程序名、远程地址
        /// </summary>
        /// <param name="applications"></param>
        /// <param name="hosts"></param>
        public void InsertHosts(string[] applications, string[] hosts)
        {
            //插入应用程序
            foreach (var item1 in applications)
            {
                // Strips spaces, tabs and line breaks around each entry before it is classified.
                var app = item1.Trim(new char[] { ' ', '\n', '\r', '\t' });
                InsertApplication(app);
            }

            //插入远程地址
            foreach (var item2 in hosts)
            {
                var host = item2.Trim(new char[] { ' ', '\n', '\r', '\t'});
                if (host == "*")
                    InsertIPAddress("0.0.0.0-255.255.255.255");
                else if (VerifyManager.LegelIPSegment(host))
                    InsertIPAddress(host);
                else
                    InsertDomain(host);
            }
        }

        /// <summary>
        /// 查询规则，判断一个五元组是否属于当前规则组
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="addr"></param>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public bool Query(string applicationName, uint addr, byte protocol)
        {
            //判断是否为 应用程序 或 应用程序为 *
            if (!IsWholeApplication && !Applications.Contains(applicationName))
                return false;
            // UDP-only rules reject every other protocol; rules without the flag accept any
            // protocol.
            if (IsUdpProtocol && protocol != (byte)System.Net.Sockets.ProtocolType.Udp)
                return false;
            // The destination address decides the result only after both filters pass.
            return IPAddress.Query(addr, Type);
        }

        /// <summary>
        /// 查询域名
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public bool QueryDomain(string domain)
        {
            return Domains.Query(domain, Type);
        }

        /// <summary>
        /// 需更新域名
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="cname"></param>
        /// <returns></returns>
        public bool ToUpdateDomain(string domain, string cname)
        {
            // The domain must already match; the cname is then inserted under the same Type, so a
            // later lookup of the cname matches this rule as well.
            if (!Domains.Query(domain, Type)) return false;
            InsertDomain(cname);
            return true;
        }

        public bool ToUpdateDomain(string domain, uint addr)
        {
            // Same check; the resolved address joins the IP tree, so connections to it satisfy
            // Query.
            if (!Domains.Query(domain, Type)) return false;
            InsertIPAddress(addr);
            return true;
        }



    }
}
