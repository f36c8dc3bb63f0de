/*
 * Intercepts unfragmented UDP queries to port 53 and either sends them back to the driver
 * unchanged or redirects them. Malformed queries, queries whose source port is the local DNS
 * socket's port, and domains that Parse rejects are queued to the driver. For an accepted query,
 * the original server is recorded under its transaction ID and the query is copied onto the
 * forward queue for every entry of GlobalParameters.DnsList. The original is also resent through
 * LocalDnsManager while its port is non-zero.
 */
namespace IPLib
{
    public class DnsFliterService : EventLoopServiceBase
    {
        protected override EventLoopLevel Level
        {
            get
            {
                return EventLoopLevel.Normal;
            }
        }

        protected override EventLoopType Type
        {
            get
            {
                return EventLoopType.Filter;
            }
        }

        protected override string Name
        {
            get
            {
                return "DNS过滤";
            }
        }

        public override bool DoWork(EventLoopData e)
        {
            ushort param = Algorithm.Bytes.Read.U16(e.Buff, 46, true);
            // Offset 46 holds the IPv4 flags and fragment offset; the 0x3FFF mask keeps the
            // more-fragments bit and the offset. So 0x4000 (don't-fragment only) passes, while
            // 0x2000 or any non-zero offset marks a fragment, which is skipped.
            if (e.IPQuintet.Protocol != 17 || (param & 0x3FFF) != 0 || e.IPQuintet.DstPort != 53)
            {
                return false;
            }

            if (!VerifyManager.DnsPacket(e.Buff, e.IPStartingOffset, e.IPPacketLength))
            {
                e.Log.Add("非法的DNS数据包");
                WriteToDriverEventLoopManager.Instance.Push(EventLoopType.WriteToDriver, e);
                return true;
            }

            // 本机服务器的包
            if (e.IPQuintet.SrcPort == GlobalParameters.DnsManager.LocalDnsPort)
            {
                // Sending these straight back keeps the queries LocalDnsManager emits itself from
                // being intercepted again.
                WriteToDriverEventLoopManager.Instance.Push(EventLoopType.WriteToDriver, e);
                return true;
            }
            if (!Parse(e))
            {
                WriteToDriverEventLoopManager.Instance.Push(EventLoopType.WriteToDriver, e);
            }
            else
            {
                ChangeDNSServer(e);
            }

            return true;
        }

        /// <summary>
        /// Each DnsList entry yields two forward pushes, so two servers give four. One is a UDP
        /// copy with the destination rewritten both at offset 56 and in the quintet; the other is a
        /// copy of that whose quintet alone says TCP with source port 0, while its bytes stay UDP.
        /// Both inherit ChannelAllocate, and only without a local DNS port is the original marked
        /// End.
        /// </summary>
        private void ChangeDNSServer(EventLoopData e)
        {
            // Offset 68 is the first DNS header field after the 20-byte IP and 8-byte UDP headers,
            // read big-endian.
            ushort transactionID = Algorithm.Bytes.Read.U16(e.Buff, 68, true);
            GlobalParameters.DNSServer.Storage(transactionID, e.IPQuintet.DstIP);
            e.Type = EventLoopType.ChannelAllocate;
            for (int i = 0; i < GlobalParameters.DnsList.Length; i++)
            {
                EventLoopData tmpe = new EventLoopData(e);
                Algorithm.Bytes.Write.U32(tmpe.Buff, 56, GlobalParameters.DnsList[i], true);
                tmpe.IPQuintet.DstIP = GlobalParameters.DnsList[i];
                tmpe.Log.Add("进入转发队列");
                ForwardEventLoopManager.Instance.Push(tmpe);

                EventLoopData tcpe = new EventLoopData(tmpe);
                tcpe.IPQuintet.Protocol = 6;
                tcpe.IPQuintet.SrcPort = 0;
                tcpe.Log.Add("TCPDNS");
                ForwardEventLoopManager.Instance.Push(tcpe);
            }
            if (GlobalParameters.DnsManager.LocalDnsPort != 0)
            {
                GlobalParameters.DnsManager.Send(e);
                return;
            }            

            e.Type = EventLoopType.End;
        }

        private bool Parse(EventLoopData e)
        {
            // The size argument equals the whole buffer length, and the name starts at 80, just
            // past the 12-byte DNS header at 68.
            DNSName name = DNSHelper.ReadDNSName(e.Buff, CONSTANTS.HEADER_LENGTH.USER_PACKET + e.IPPacketLength, 80, 68);

            string groupName = "";
            RulesGroupType proxyType = GlobalParameters.Rules.QueryDomain(name.Name, ref groupName);

            e.Exit = RuleSpecifiesExitService.Get(groupName);
            if (e.Exit != 0)
            {
                e.Log.Add(name.Name + " 指定出口 " + Algorithm.IPAddress.ToDot(e.Exit));
            }

            if (GlobalParameters.UPLOAD_DEBUG)
            {
                DnsItemModel dnsItemModel = new DnsItemModel()
                {
                    Domain = name.Name,
                    DnsServer = Algorithm.IPAddress.ToDot(Algorithm.Bytes.Read.U32(e.Buff, 56, true)),
                    DnsProxy = proxyType == RulesGroupType.DIRECT ? false : true,
                    Tag = $"[REQ] [{proxyType}] # {groupName} #"
                };
                DebuguploadHelper.DnsQueue.Enqueue(dnsItemModel);
            }

            e.Log.Add(name.Name);

            // Returning false makes DoWork queue the query back to the driver unchanged instead of
            // redirecting it.
            if (proxyType == RulesGroupType.DIRECT)
            {
                e.Log.Add($"拉黑的DNS数据报文");
                return false;
            }

            if (name.Name == "dns.google")
            {
                e.Log.Add($"google dns");
                return false;
            }

            if (proxyType == RulesGroupType.GAME)
            {
                e.TunnelType = LineTunnelType.GAME;
            }

            if (GlobalParameters.DnsManager.LocalDnsPort != 0)
            {
                GlobalParameters.DnsManager.UpdateDomainQueryTime(name.Name);
            }
            
            return true;
        }
    }

}
