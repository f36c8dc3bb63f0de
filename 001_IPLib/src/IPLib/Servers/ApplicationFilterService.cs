/*
 * Decides, per packet, whether traffic is handed straight back to the driver instead of going on
 * through the event loop. UDP to port 53 is left alone. When the intermediate driver is enabled,
 * TCP from its listen port is rewritten into an inbound packet for the local endpoint and queued
 * for the driver, and TCP for which IntermediateServiceHelper finds a proxy end point is left
 * alone. Every other packet is queued to the driver unchanged unless GlobalParameters.Application
 * has a mapping for its quintet.
 */
using System;

namespace IPLib
{
    public class ApplicationFilterService : EventLoopServiceBase
    {
        protected override EventLoopLevel Level
        {
            get
            {
                return EventLoopLevel.Height;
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
                return "应用过滤";
            }
        }

        /// <summary>
        /// Returns true when it has queued the packet onward itself, and false when it has not
        /// touched the packet.
        /// </summary>
        public override bool DoWork(EventLoopData e)
        {
            if (e.IPQuintet.Protocol == 17 && e.IPQuintet.DstPort == 53)
            {
                return false;
            }

            // 中间驱动相关！
            if (IntermediateServiceHelper.Enable)
            {
                // 来自中间驱动发送回来的报文
                if (e.IPQuintet.Protocol == 6 && e.IPQuintet.SrcPort == IntermediateServiceHelper.ListenPort)
                {
                    e.Log.Add("发送回本机数据");
                    IntermediateWriteToLocal(e);
                    return true;
                }

                // 出中间驱动的报文
                if (e.IPQuintet.Protocol == 6)
                {
                    if (IntermediateServiceHelper.GetProxyIntermediateIPEndPort(e.IPQuintet.SrcPort, e.IPQuintet.DstIP, e.IPQuintet.DstPort) != null)
                    {
                        return false;
                    }
                }
            }


            // With an empty application list this query is always true, so nothing is diverted
            // here; once names are listed, only recorded quintets stay in the loop.
            if (!GlobalParameters.Application.QueryApplicationMapping(e.IPQuintet))
            {
                e.Log.Add("非应用白名单数据");
                WriteToDriverEventLoopManager.Instance.Push(EventLoopType.WriteToDriver, e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds a reply from the intermediate listener as a received packet. It looks up the
        /// end point by the packet's destination port, then swaps the addresses in the IPv4 header
        /// the code places at byte 40 (source at 52, destination at 56, TCP source port at 60). A
        /// failed lookup logs and returns without queuing, so the packet goes nowhere.
        /// </summary>
        void IntermediateWriteToLocal(EventLoopData e)
        {
            var intermediateIPEndPost = IntermediateServiceHelper.GetLocalIntermediateIPEndPort(e.IPQuintet.DstPort);
            if (intermediateIPEndPost == null)
            {
                KLog.ERROR($"IntermediateWriteToLocal 获取无效端口数据 {e.Log}");
                return;
            }
            Algorithm.Bytes.Write.U32(e.Buff, 52, intermediateIPEndPost.DstIP, true);
            Algorithm.Bytes.Write.U32(e.Buff, 56, intermediateIPEndPost.SrcIP, true);
            Algorithm.Bytes.Write.U16(e.Buff, 60, intermediateIPEndPost.DstPort);
            Algorithm.Bytes.Write.U32(e.Buff, 4, CONSTANTS.DRIVER.DATA_TYPE.RECVPACKET, false);
            // The leading header's source-port and protocol slots are then filled from
            // GlobalParameters.ReceivePortProtocolToken, not from this new quintet.
            e.IPQuintet = new IPQuintetToken(intermediateIPEndPost.DstIP, intermediateIPEndPost.DstPort, intermediateIPEndPost.SrcIP, intermediateIPEndPost.SrcPort, e.IPQuintet.Protocol);
            Algorithm.Bytes.Write.U32(e.Buff, 20, e.IPQuintet.SrcIP, true);
            Algorithm.Bytes.Write.U32(e.Buff, 26, e.IPQuintet.DstIP, true);
            Algorithm.Bytes.Write.U16(e.Buff, 24, GlobalParameters.ReceivePortProtocolToken.Port);
            Algorithm.Bytes.Write.U16(e.Buff, 30, e.IPQuintet.DstPort);
            Algorithm.Bytes.Write.U08(e.Buff, 32, GlobalParameters.ReceivePortProtocolToken.Protocol);
            e.PacketType = CONSTANTS.DRIVER.DATA_TYPE.RECVPACKET;
            e.Log.Add($"连接重置为 [{e.IPQuintet}]");
            WriteToDriverEventLoopManager.Instance.Push(EventLoopType.WriteToDriver, e);
        }
    }
}
