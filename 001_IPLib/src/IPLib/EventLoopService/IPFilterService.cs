

/*
 * Classifies each outgoing packet and decides its route. The destination is first replaced by any
 * address the DnsManager recorded, the rules then give a group type and tag, and a TCP connection
 * already known to the local intermediate service overrides both. Blacklisted packets, and new TCP
 * connections redirected to the local listener, are pushed straight to the write-to-driver loop
 * and true is returned. Other packets get the destination rewrite, if any, and false is returned.
 */
using System;


using System.Net.Sockets;



namespace IPLib
{
    public class IPFilterService : EventLoopServiceBase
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
                return EventLoopType.Filter;
            }
        }

        protected override string Name
        {
            get
            {
                return "IP数据过滤";
            }
        }

        /// <summary>
        /// Loopback address as a U32, used for both ends of a redirected connection.
        /// </summary>
        protected uint LocalAddress { get; set; } = Algorithm.IPAddress.ToU32("127.0.0.1");

        public override bool DoWork(EventLoopData e)
        {
            // A copy, so the rule lookup can see the remapped destination without changing
            // e.IPQuintet yet.
            IPQuintetToken ipQuintet = new IPQuintetToken(e.IPQuintet);
            // Zero means no recorded mapping for this connection.
            var originDestIP = GlobalParameters.DnsManager.GetSendPacketDictionary(ipQuintet);
            if (originDestIP != 0)
            {
                ipQuintet.DstIP = originDestIP;
            }
            string tag = "";
            var type = GlobalParameters.Rules.Query(ipQuintet, ref tag);
            bool isIntermediate = false;

            // The lookup uses the source port and the unmapped destination, so a connection the
            // intermediate service already opened takes its type and tag from that record instead
            // of from the rules.
            if (IntermediateServiceHelper.Enable && e.IPQuintet.Protocol == (byte)ProtocolType.Tcp)
            {
                var ipEntry = IntermediateServiceHelper.GetProxyIntermediateIPEndPort(e.IPQuintet.SrcPort, e.IPQuintet.DstIP, e.IPQuintet.DstPort);
                if (ipEntry != null)
                {
                    e.Log.Add(string.Format("本地中转发送到远程服务器 {0}", ipEntry.Type));
                    isIntermediate = true;
                    type = ipEntry.Type;
                    tag = ipEntry.Tag;
                }
            }

            // The exit depends on the final tag, so it must come after the intermediate override;
            // zero means no specified exit.
            e.Exit = RuleSpecifiesExitService.Get(tag);
            if (e.Exit != 0)
            {
                e.Log.Add("指定出口 " + Algorithm.IPAddress.ToDot(e.Exit));
            }

            //调试
            if (GlobalParameters.UPLOAD_DEBUG)
            {
                DebuguploadHelper.AddRequest(new IPQuintetToken(e.IPQuintet), (int)e.IPPacketLength, type, tag);
            }

            // Blacklisted packets skip the tunnel and go back to the driver with only Exit and Log
            // changed.
            if (type == RulesGroupType.BLACK)
            {
                e.Log.Add("黑名单过滤");
                WriteToDriverEventLoopManager.Instance.Push(EventLoopType.WriteToDriver, e);
                return true;
            }

            if (type == RulesGroupType.GAME)
            {
                e.TunnelType = LineTunnelType.GAME;
            }
            //本地中转
            if (IntermediateServiceHelper.Enable && !isIntermediate && e.IPQuintet.Protocol == (byte)ProtocolType.Tcp)
            {
                //修改数据包
                Algorithm.Bytes.Write.U32(e.Buff, 52, LocalAddress, true);
                // Offsets 52 and 56 get the loopback address and offset 62 the listener port,
                // turning a TCP connection not yet known to the intermediate service into a
                // connection to the local listener.
                Algorithm.Bytes.Write.U32(e.Buff, 56, LocalAddress, true);
                Algorithm.Bytes.Write.U16(e.Buff, 62, IntermediateServiceHelper.ListenPort);
                //添加映射
                IntermediateServiceHelper.UpdateLocalIntermediateIPEndPort(e.IPQuintet.SrcPort, new IntermediateIPEndPort(e.IPQuintet.SrcIP, e.IPQuintet.SrcPort, e.IPQuintet.DstIP, e.IPQuintet.DstPort, e.IPQuintet.Protocol, type, tag));
                //修改IP
                e.IPQuintet = new IPQuintetToken(LocalAddress, e.IPQuintet.SrcPort, LocalAddress, IntermediateServiceHelper.ListenPort, e.IPQuintet.Protocol);

                // The mapping stored above keeps the real endpoints with the type and tag, keyed
                // by source port, which is the record the lookup near the top of this method finds
                // for later packets.
                e.Log.Add(string.Format("连接重定向为 {0}", e.IPQuintet));
                WriteToDriverEventLoopManager.Instance.Push(EventLoopType.WriteToDriver, e);
                return true;
            }

            // The recorded address goes into both the quintet and the buffer at offset 56, and the
            // replaced address is stored under the new quintet.
            if (originDestIP != 0)
            {
                var tempDstIP = e.IPQuintet.DstIP;
                e.IPQuintet.DstIP = originDestIP;
                Algorithm.Bytes.Write.U32(e.Buff, 56, originDestIP, true);

                e.Log.Add("目的服务器重定向为 " + Algorithm.IPAddress.ToDot(originDestIP));
                GlobalParameters.DnsManager.UpdateRecvPacketDictionary(new IPQuintetToken(e.IPQuintet), tempDstIP);
            }

            // False leaves the packet with the caller; the true returns above mean it was already
            // pushed to the driver queue.
            return false;
        }
    }
}
