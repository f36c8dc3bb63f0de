/*
 * Turns a received packet into the buffer the driver expects. It fills the reserved header with
 * length, type, addresses, port and protocol, optionally records the packet for debug upload and
 * applies any DNS-reuse source redirect. It then queues the buffer for WriteToDriver and remembers
 * the last receive port and protocol globally.
 */
using System;
using static IPLib.Algorithm;

namespace IPLib
{
    public class ReorganizePacketsService : EventLoopServiceBase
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
                return EventLoopType.ReorganizePackets;
            }
        }

        protected override string Name
        {
            get
            {
                return "重组驱动数据包";
            }
        }

        public override bool DoWork(EventLoopData e)
        {
            // Length and type are written with the big-endian flag off; the addresses at 20 and 26
            // are written with it on, matching the IP header.
            Bytes.Write.U32(e.Buff, 0, (uint)e.Buff.Length, false);
            Bytes.Write.U32(e.Buff, 4, CONSTANTS.DRIVER.DATA_TYPE.RECVPACKET, false);
            Bytes.Write.U32(e.Buff, 20, e.IPQuintet.SrcIP, true);
            Bytes.Write.U32(e.Buff, 26, e.IPQuintet.DstIP, true);


            //添加 端口重定义
            Bytes.Write.U16(e.Buff, 24, e.ReceivePortProtocolToken.Port);
            // With the write above, bytes 24 and 32 hold the receiving socket's port and protocol
            // rather than the packet's own ports, while byte 30 keeps the packet's destination
            // port.
            Bytes.Write.U16(e.Buff, 30, e.IPQuintet.DstPort);
            Bytes.Write.U08(e.Buff, 32, e.ReceivePortProtocolToken.Protocol);

            if (GlobalParameters.UPLOAD_DEBUG)
            {
                var proxyIP = IntermediateServiceHelper.GetProxyIntermediateIPEndPort(e.IPQuintet.DstPort, e.IPQuintet.SrcIP, e.IPQuintet.SrcPort);
                // Debug records use the reversed quintet, so the pair reads from the local side. A
                // known relay node supplies the type and tag; otherwise the rules are queried.
                var recivePacket = new IPQuintetToken(e.IPQuintet.DstIP, e.IPQuintet.DstPort, e.IPQuintet.SrcIP, e.IPQuintet.SrcPort, e.IPQuintet.Protocol);
                if (proxyIP != null)
                {
                    DebuguploadHelper.AddResponse(recivePacket, (int)e.IPPacketLength, proxyIP.Type, proxyIP.Tag);
                }
                else
                {
                    string tag = "";
                    var type = GlobalParameters.Rules.Query(recivePacket, ref tag);
                    DebuguploadHelper.AddResponse(recivePacket, (int)e.IPPacketLength, type, tag);
                }
            }
      

           

            //DNS解析连接复用 
            uint dis_ip = GlobalParameters.DnsManager.GetRecvPacketDictionary(new IPQuintetToken(e.IPQuintet.DstIP, e.IPQuintet.DstPort, e.IPQuintet.SrcIP, e.IPQuintet.SrcPort, e.IPQuintet.Protocol));
            // The lookup key above is likewise the local-to-remote quintet. A non-zero result
            // replaces the IP source address at byte 52 and in the quintet.
            if (dis_ip != 0)
            {
                e.IPQuintet.SrcIP = dis_ip;
                Bytes.Write.U32(e.Buff, 52, dis_ip, true);
                e.Log.Add("连接重定向为 " + Algorithm.IPAddress.ToDot(dis_ip));
            }


            WriteToDriverEventLoopManager.Instance.Push(EventLoopType.WriteToDriver, e);
            // The global token is updated only after the push, and only the fields that differ are
            // written.
            if (GlobalParameters.ReceivePortProtocolToken.Port != e.ReceivePortProtocolToken.Port)
            {
                GlobalParameters.ReceivePortProtocolToken.Port = e.ReceivePortProtocolToken.Port;
            }
            if (GlobalParameters.ReceivePortProtocolToken.Protocol != e.ReceivePortProtocolToken.Protocol)
            {
                GlobalParameters.ReceivePortProtocolToken.Protocol = e.ReceivePortProtocolToken.Protocol;
            }
            return true;
        }
    }
}
