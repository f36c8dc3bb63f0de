/*
 * Handles an event where an application connects or listens. It reads the application name from
 * the event buffer and matches it against the global rules, using the destination address remapped
 * to a local IP when a mapping exists. It logs whether a rule matched, records the application
 * against the event's quintet, and marks the event as finished.
 */
using System;
using System.Text;
namespace IPLib
{
    public class ConnectOrListenService : EventLoopServiceBase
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
                return EventLoopType.ConnectOrListen;
            }
        }

        protected override string Name
        {
            get
            {
                return "应用监听或者连接";
            }
        }

        public override bool DoWork(EventLoopData e)
        {
            uint currentLength = Algorithm.Bytes.Read.U32(e.Buff, 0, false);
            // The 32-bit value at offset 0 gives the name length, and the ASCII name starts at
            // byte 40; it is lowercased before matching and mapping.
            string applicationName = Encoding.ASCII.GetString(e.Buff, 40, (int)currentLength)?.ToLower();
            uint localIP = GlobalParameters.DnsManager.GetLocalIPMapping(e.IPQuintet.DstIP);
            // Rules are matched on a copy, so the event's own quintet keeps its original
            // destination for the dictionary update and application mapping below.
            IPQuintetToken iPQuintet = new IPQuintetToken(e.IPQuintet);
            if (localIP != 0)
            {
                iPQuintet.DstIP = localIP;
            }

            IPConnectToken iPConnectToken = GlobalParameters.Rules.ConnectOrListen(applicationName, iPQuintet);
            if (iPConnectToken == null)
            {
                e.Log.Add($"{applicationName} 未命中任何规则");
            }
            else
            {
                e.Log.Add($"{applicationName} 命中规则组 #{iPConnectToken.Belong} 规则类型 #{iPConnectToken.RuleType}");
            }


            if (localIP != 0)
            {
                GlobalParameters.DnsManager.UpdateSendPacketDictionary(new IPQuintetToken(e.IPQuintet), localIP);
            }

            GlobalParameters.Application.AdditionApplicationMapping(applicationName, e.IPQuintet);
            // With Type set to End, the manager's dispatch loop will not move this event on to the
            // next registered type, and returning false does not end that loop early.
            e.Type = EventLoopType.End;
            DebuguploadHelper.AddApplication(new IPQuintetToken(iPQuintet), applicationName);
            return false;
        }
    }
}
