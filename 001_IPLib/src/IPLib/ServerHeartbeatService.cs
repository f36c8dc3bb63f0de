/*
 * Owns the four heartbeat senders (game and movie tunnels, each over UDP and TCP) and hands each
 * heartbeat reply frame to the sender matching its tunnel and receive protocol, then ends the
 * event. The senders start their timers as soon as this service is constructed, and
 * ReleaseSesources stops all four.
 */
using System;
using System.Net.Sockets;

namespace IPLib
{
    public class ServerHeartbeatService : EventLoopServiceBase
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
                return EventLoopType.ServerHeartbeat;
            }
        }

        protected override string Name
        {
            get
            {
                return "服务器心跳";
            }
        }

        ServerHeartbeat GameUDPEntrance { get; set; }
        ServerHeartbeat GameTCPEntrance { get; set; }

        ServerHeartbeat MovieUDPEntrance { get; set; }
        ServerHeartbeat MovieTCPEntrance { get; set; }

         public ServerHeartbeatService()
        {
            GameUDPEntrance = new ServerHeartbeat(LineTunnelType.GAME, EchoType.Entrance,ProtocolType.Udp);
            GameTCPEntrance = new ServerHeartbeat(LineTunnelType.GAME, EchoType.Entrance, ProtocolType.Tcp);


             MovieUDPEntrance = new ServerHeartbeat(LineTunnelType.MOVIE, EchoType.Entrance, ProtocolType.Udp);
             MovieTCPEntrance = new ServerHeartbeat(LineTunnelType.MOVIE, EchoType.Entrance, ProtocolType.Tcp);
        }
        /// <summary>
        /// The protocol comes from the receiving socket's token, not the packet, and a frame
        /// matching none of the four is simply ended. Either way e.Type becomes End, so replies go
        /// no further down the loop.
        /// </summary>
        public override bool DoWork(EventLoopData e)
        {
            if (e.TunnelType == LineTunnelType.GAME && e.ReceivePortProtocolToken.Protocol == ((byte)ProtocolType.Udp))
                GameUDPEntrance.Receive(e);
            else if (e.TunnelType == LineTunnelType.GAME && e.ReceivePortProtocolToken.Protocol == ((byte)ProtocolType.Tcp))
                GameTCPEntrance.Receive(e);
             else if (e.TunnelType == LineTunnelType.MOVIE && e.ReceivePortProtocolToken.Protocol == ((byte)ProtocolType.Udp))
                MovieUDPEntrance.Receive(e);
            else if (e.TunnelType == LineTunnelType.MOVIE && e.ReceivePortProtocolToken.Protocol == ((byte)ProtocolType.Tcp))
                MovieTCPEntrance.Receive(e);
            e.Type = EventLoopType.End;
            return false;
        }


        /// <summary>
        /// Each sender's timer is stopped before the base class releases its own resources.
        /// </summary>
        public override void ReleaseSesources()
        {
            GameUDPEntrance.ReleaseSesources();
            GameTCPEntrance.ReleaseSesources();
            MovieUDPEntrance.ReleaseSesources();
            MovieTCPEntrance.ReleaseSesources();
            base.ReleaseSesources();
        }
    }
}
