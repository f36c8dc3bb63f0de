
/*
 * Sends game packets out through the game tunnel. DoWork takes a channel from the base class. For
 * a UDP channel, unless the packet is type 1911 or Multiple is Haploid, it sends a packed copy
 * once per unit of Multiple; otherwise it sends the packet once. Sent bytes are added to the
 * tunnel's TotalSend, and the packet's processing always ends here.
 */
using System.Net.Sockets;


namespace IPLib
{
    /// <summary>
    /// 游戏数据转发
    /// </summary>
    public class GameForwardService : ForwardServiceBase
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
                // GameForward means the base class does not recreate DNS state when it rebuilds
                // the default channel.
                return EventLoopType.GameForward;
            }
        }

        protected override string Name
        {
            get
            {
                return "游戏数据转发";
            }
        }

        public GameForwardService() : base()
        { }

        public override bool DoWork(EventLoopData e)
        {
            var socket = GetSocket(e);
            // A missing channel is only logged; the packet is then dropped because neither send
            // branch runs.
            if (socket == null)
            {
                e.Log.Add("无可用通道");
            }

            //开启倍发

            if (socket?.ProtocolType == ProtocolType.Udp && (e.PacketType != 1911u && GlobalParameters.GameLineTunnel.Multiple != MultipleType.Haploid))
            {
                // Example: if Multiple converts to 3, the packet is packed and sent three times,
                // and TotalSend grows by three packed lengths.
                for (int i = 0; i < (int)GlobalParameters.GameLineTunnel.Multiple; i++)
                {
                    var buffNew = Algorithm.Pack.Multiple(e.Buff, GlobalParameters.GameLineTunnel.Multiple);
                    GlobalParameters.GameLineTunnel.TrafficStatistics.TotalSend += buffNew.Length;
                    socket?.Send(buffNew);
                }
                e.Log.Add($"多倍发包：{GlobalParameters.GameLineTunnel.Multiple}");
            }
            else if (socket != null)
            {
                GlobalParameters.GameLineTunnel.TrafficStatistics.TotalSend += e.Buff.Length;
                socket?.Send(e.Buff);
            }
            e.Type = EventLoopType.End;
            return false;
        }

        protected override ISocketAsync CreateSocket()
        {
            // The default channel is UDP to the game tunnel's entrance, connected here so the base
            // class may receive it already Connected.
            var socket = new UDPSocketAsync(GlobalParameters.GameLineTunnel.Entrance.Dot, GlobalParameters.GameLineTunnel.UDPPort, LineTunnelType.GAME);
            socket.Connect();
            return socket;
        }
    }
}
