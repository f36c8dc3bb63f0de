/*
 * Handles UDP replies from source port 53 that come back through the tunnel. It restores the
 * original DNS server as the reply's source, then walks the answer records to feed the rules
 * engine and the local mapping table. DoWork checks the length, looks up the server by the DNS
 * transaction ID and rewrites the IP header. UpdateDnsRules then parses the question and answers
 * in place. Both rely on the buffer layout built by ReceiveFromServerService, where the DNS header
 * starts at byte 68, and on GlobalParameters being initialised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static IPLib.Algorithm;
using System.Net.Sockets;

namespace IPLib
{
    public class DnsUpdateService : EventLoopServiceBase
    {
        protected override EventLoopLevel Level
        {
            get
            {
                return EventLoopLevel.Low;
            }
        }

        protected override EventLoopType Type
        {
            get
            {
                return EventLoopType.DnsUpdate;
            }
        }

        protected override string Name
        {
            get
            {
                return "更新DNS数据包";
            }
        }

        public override bool DoWork(EventLoopData e)
        {
            // 非UDP  更新报文 直接丢弃
            if (e.IPQuintet.Protocol != (byte)ProtocolType.Udp || e.IPQuintet.SrcPort != (ushort)53)
                return false;
            // The DNS header begins at byte 68 and is 12 bytes long, so a shorter buffer cannot
            // hold a header and its event is ended here.
            if (e.Buff.Length < 68 + 12)
            {
                e.Log.Add("DNS数据包长度不足，无法解析");
                e.Type = EventLoopType.End;
                return false;
            }
            // The first two DNS header bytes are the transaction ID. DNSServer.Extract maps it
            // back to the server the query went to, and a result of 0 means there is no entry,
            // which is treated as an already handled reply.
            ushort serverId = Bytes.Read.U16(e.Buff, 68, true);
            uint server = GlobalParameters.DNSServer.Extract(serverId);
            if (server == 0)
            {
                e.Log.Add("DNS数据已被更新，重复数据丢弃");
                e.Type = EventLoopType.End;
                return false;
            }
            // Byte 52 is the IP source address in this buffer. Overwriting it and the quintet
            // makes the reply appear to come from the original server.
            Bytes.Write.U32(e.Buff, 52, server, true);
            e.IPQuintet.SrcIP = server;
            e.Log.Add("DNS 服务器改回 " + IPAddress.ToDot(server));
            UpdateDnsRules(e);
            return false;
        }

        private void UpdateDnsRules(EventLoopData e)
        {
            UInt32 sessionOffset = 68;
            UInt32 dataOffset = sessionOffset + 12;
            if ((long)e.Buff.Length < (long)dataOffset)
            {
                e.Log.Add("DNS数据包长度不足，无法解析");
                return;
            }
            // The question name starts right after the 12-byte header. The session offset is
            // passed so compressed name pointers resolve against the DNS header, and adding 4
            // skips QTYPE and QCLASS.
            DNSName qname = DNSHelper.ReadDNSName(e.Buff, (uint)e.Buff.Length, dataOffset, sessionOffset);
            dataOffset += qname.length + 4;
            // ANCOUNT is read from header bytes 6-7 and QDCOUNT from bytes 4-5, both big-endian.
            UInt16 xans_count = Bytes.Read.U16(e.Buff, sessionOffset + 6, true);
            UInt16 xquestion_count = Bytes.Read.U16(e.Buff, sessionOffset + 4, true);

            if (xquestion_count != 1)
            {
                e.Log.Add("DNS查询数量不等于1，无法解析");
                return;
            }
            e.Log.Add(" " + qname.Name);
            // Non-zero when a local IP is mapped for this domain; every A answer is then rewritten
            // to that IP.
            uint domainip = GlobalParameters.DnsManager.GetDomainLocalIP(qname.Name);

            List<DnsParseItemModel> parseList = new List<DnsParseItemModel>();

            bool firstupdate = false;
            bool haveDns = false;
            for (int i = 0; i < xans_count; i++)
            {
                if ((long)dataOffset >= e.Buff.Length)
                {
                    e.Log.Add("DNS应答记录超出数据包长度");
                    break;
                }
                // Each answer is a name, then 10 fixed bytes (type 2, class 2, TTL 4, RDLENGTH 2),
                // then RDATA. For example, a 2-byte compressed name puts type at +2, RDLENGTH at
                // +10 and RDATA at +12, so a 4-byte A record advances dataOffset by 16. Each step
                // is bounds-checked, and the loop breaks as soon as a record would run past the
                // buffer.
                DNSName cname = DNSHelper.ReadDNSName(e.Buff, (uint)e.Buff.Length, dataOffset, sessionOffset);
                if ((long)dataOffset + cname.length + 10 > e.Buff.Length)
                {
                    e.Log.Add("DNS应答记录超出数据包长度");
                    break;
                }
                UInt16 type = Bytes.Read.U16(e.Buff, dataOffset + cname.length, true);
                UInt16 datalength = Bytes.Read.U16(e.Buff, dataOffset + cname.length + 8, true);
                var rdataoffset = dataOffset + cname.length + 10;
                if ((long)rdataoffset + datalength > e.Buff.Length)
                {
                    e.Log.Add("DNS应答记录超出数据包长度");
                    break;
                }
                if (type == CONSTANTS.DNS.TYPE.A && datalength >= 4)
                {
                    // 接收到 DNS 响应  A

                    haveDns = true;
                    uint localip = Bytes.Read.U32(e.Buff, rdataoffset, true);
                    if (domainip != 0)
                    {
                        // 当前有映射记录 使用映射记录的IP覆盖响应的IP
                        Bytes.Write.U32(e.Buff, rdataoffset, domainip, true);
                        // Only the first A record registers the remote-to-local mapping, although
                        // every A record in the reply is overwritten.
                        if (!firstupdate)
                        {
                            firstupdate = true;
                            GlobalParameters.DnsManager.UpdateLocalIPMapping(localip, domainip);
                            KLog.XDNS("添加DNS映射 " + qname.Name + " 远程IP：" + Algorithm.IPAddress.ToDot(localip) + " 本地IP：" + Algorithm.IPAddress.ToDot(domainip));
                        }
                    }
                    e.Log.Add("A " + IPAddress.ToDot(localip));
                    var tags = GlobalParameters.Rules.ToUpdateDomain(qname.Name, localip);
                    parseList.Add(new DnsParseItemModel() { Host = Algorithm.IPAddress.ToDot(localip), Type = tags });
                }
                else if (type == CONSTANTS.DNS.TYPE.CANME)
                {
                    DNSName alias = DNSHelper.ReadDNSName(e.Buff, (uint)e.Buff.Length, rdataoffset, sessionOffset);
                    e.Log.Add("CNAME " + alias.Name);
                    var tags = GlobalParameters.Rules.ToUpdateDomain(qname.Name, alias.Name);
                    parseList.Add(new DnsParseItemModel() { Host = alias.Name, Type = tags });
                }
                dataOffset += cname.length + 10 + datalength;


                //提交DNS 记录（最后一条应答记录解析完后提交一次）
                if (GlobalParameters.UPLOAD_DEBUG && i == xans_count - 1)
                {
                    // This block runs only on the last answer index, so a loop that breaks early
                    // uploads nothing. The DNS server is read back from byte 52, which already
                    // holds the restored address.
                    string tag = "";
                    var groupType = GlobalParameters.Rules.QueryDomain(qname.Name, ref tag);
                    var data = new DnsItemModel()
                    {
                        Domain = qname.Name,
                        ParseList = parseList.ToArray(),
                        DnsServer = Algorithm.IPAddress.ToDot(Bytes.Read.U32(e.Buff, 52, true)),
                        DnsProxy = groupType != RulesGroupType.NOT_SPEED ? true : false,
                        Tag = string.Format("[ANS] [{0}] # {1} #", groupType, tag),
                    };
                    DebuguploadHelper.DnsQueue.Enqueue(data);
                }

                //DNS解析复用
                if (domainip == 0)
                {
                    // When no mapping exists and an A answer has been seen, a domain whose rule
                    // tag is "unknow" is dropped by ending the event, unless DnsManager reports
                    // its first query as long enough ago. This check is repeated after every later
                    // answer.
                    if (haveDns && GlobalParameters.LOCAL_DNS)
                    {
                        string tag = "";
                        GlobalParameters.Rules.QueryDomain(qname.Name, ref tag);
                        if (tag == "unknow")
                        {
                            if (!GlobalParameters.DnsManager.IsFirstDomainQueryTimeLong(qname.Name))
                            {
                                KLog.XDNS(qname.Name + " 本地尚未解析,丢弃该DNS数据信息");
                                e.Type = EventLoopType.End;
                            }
                        }
                    }
                }
            }

        }

    }
}
