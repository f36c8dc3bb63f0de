
/*
 * Sends movie packets out through the movie tunnel, using the same flow as the game service. UDP
 * channels repeat each packet per unit of the movie tunnel's Multiple, except for type 1911 or a
 * Haploid setting; other channels send once. Each send is added to the movie tunnel's TotalSend,
 * and the packet always ends here.
 */
using System.Net.Sockets;


namespace IPLib
{
    /// <summary>
    /// 影音数据转发
    /// </summary>
    public class MovieForwardService : ForwardServiceBase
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
                // MovieForward makes the base class call DnsManager.ReCreate before every rebuild
                // of the default channel.
                return EventLoopType.MovieForward;
            }
        }

        protected override string Name
        {
            get
            {
                return "影音数据转发";
            }
        }

        public MovieForwardService() : base()
        { }

        public override bool DoWork(EventLoopData e)
        {
            var socket = GetSocket(e);
            if (socket == null)
            {
                // With no channel, the packet is only logged and dropped, because both send
                // branches need a socket.
                e.Log.Add("无可用通道");
            }

            if (socket?.ProtocolType == ProtocolType.Udp && (e.PacketType != 1911u && GlobalParameters.MovieLineTunnel.Multiple != MultipleType.Haploid))
            {
                // One packed copy is sent per unit of Multiple, so TotalSend grows by the packed
                // length each time.
                for (int i = 0; i < (int)GlobalParameters.MovieLineTunnel.Multiple; i++)
                {
                    var buffNew = Algorithm.Pack.Multiple(e.Buff, GlobalParameters.MovieLineTunnel.Multiple);
                    GlobalParameters.MovieLineTunnel.TrafficStatistics.TotalSend += buffNew.Length;
                    socket?.Send(buffNew);
                }
                e.Log.Add($"多倍发包：{GlobalParameters.MovieLineTunnel.Multiple}");
            }
            else if (socket != null)
            {
                GlobalParameters.MovieLineTunnel.TrafficStatistics.TotalSend += e.Buff.Length;
                socket?.Send(e.Buff);
            }
            e.Type = EventLoopType.End;
            return false;
        }

        protected override ISocketAsync CreateSocket()
        {
            // The default channel is UDP to the movie tunnel's entrance port and is connected
            // before it is returned.
            var socket = new UDPSocketAsync(GlobalParameters.MovieLineTunnel.Entrance.Dot, GlobalParameters.MovieLineTunnel.UDPPort, LineTunnelType.MOVIE);
            socket.Connect();
            return socket;
        }
    }
}
