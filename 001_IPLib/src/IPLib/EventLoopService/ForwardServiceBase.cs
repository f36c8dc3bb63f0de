
/*
 * Routes each forwarded packet to an outbound tunnel socket, and keeps those sockets alive or
 * reclaims them. TCP traffic gets its own socket, stored in an array slot indexed by the packet's
 * source port. Other traffic, and TCP traffic that cannot use a slot, goes through one shared
 * default socket built by the subclass's CreateSocket. Both paths follow the same state rules: a
 * Connected socket is returned, one still Creating or created less than 3 seconds ago yields null,
 * and anything else is closed and rebuilt. A 5-second timer sweeps the TCP slots and frees any
 * whose local port is no longer bound or whose last send is over 300 seconds old.
 */
using System;


using System.Linq;

using System.Net.Sockets;



namespace IPLib
{
    public abstract class ForwardServiceBase : EventLoopServiceBase
    {
        public ForwardServiceBase() : base()
        {
            // One slot for each possible port number from 0 to 65535, so any 16-bit source port
            // maps directly to its slot.
            TCPSocketAsyncs = new ISocketAsync[65536];
            UDPSocketAsyncs = new ISocketAsync[65536];
            // The default channel is created, and through the subclasses' CreateSocket also
            // connected, as soon as the service is constructed.
            SocketAsync = CreateSocket();
            // The sweep runs every 5 seconds and repeats because AutoReset is true;
            // ReleaseSesources disposes the timer.
            SocketTimer = new System.Timers.Timer(5 * 1000);
            SocketTimer.Elapsed += OnSocketTimerCallback;
            SocketTimer.AutoReset = true;
            SocketTimer.Enabled = true;
        }

        private void OnSocketTimerCallback(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                for (int i = 0; i < 65536; i++)
                {
                    try
                    {
                        // Slot 0 is skipped, and empty slots have nothing to reclaim.
                        if (TCPSocketAsyncs[i] == null || i == 0)
                        {
                            continue;
                        }
                        try
                        {
                            // Probes whether local TCP port i is still in use by binding it on all
                            // addresses. A successful bind means no local socket owns the port any
                            // more, so the tunnel socket kept for it is closed and the slot is
                            // freed.
                            System.Net.IPEndPoint iPEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, i);
                            System.Net.Sockets.Socket sock = new System.Net.Sockets.Socket(iPEndPoint.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                            // If Bind throws, the probe socket is closed and the exception is
                            // rethrown to the empty catch below, which drops through to the idle
                            // check instead of freeing the slot.
                            try { sock.Bind(iPEndPoint); } catch { sock.Close(); throw; }
                            try
                            {
                                sock.Close();
                                sock.Dispose();
                            }
                            catch
                            {

                            }
                            TCPSocketAsyncs[i]?.Close();
                            TCPSocketAsyncs[i] = null;

                            KLog.EVENTLOOP("端口 " + i + " 申请成功，没有被占用，释放...");
                            continue;
                        }
                        catch { }


                        // A slot whose port is still taken is freed only when its last successful
                        // send is more than 300 seconds old; a socket that last sent 301 seconds
                        // ago is closed here.
                        if ((DateTime.Now - TCPSocketAsyncs[i].SendTimestamp).TotalSeconds > 300)
                        {
                            TCPSocketAsyncs[i]?.Close();
                            TCPSocketAsyncs[i] = null;
                        }
                    }
                    catch
                    {

                    }
                }

                try
                {
                    // Runs a full garbage collection after every sweep, so once every 5 seconds.
                    GC.Collect();
                }
                catch
                {

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Closes every TCP and UDP slot, then the timer and the default channel. Each close has
        /// its own try, so one failure does not stop the rest.
        /// </summary>
        public override void ReleaseSesources()
        {
            try
            {
                for (int i = 0; i < 65536; i++)
                {
                    try
                    {
                        TCPSocketAsyncs[i]?.Close();
                        TCPSocketAsyncs[i] = null;
                    }
                    catch { }

                    try
                    {
                        UDPSocketAsyncs[i]?.Close();
                        UDPSocketAsyncs[i] = null;
                    }
                    catch { }
                }
            }
            catch { }

            try
            {
                SocketTimer?.Dispose();
                SocketAsync?.Close();
            }
            catch { }
        }
        /// <summary>
        /// Subclasses build and connect the shared default channel here; it is called from the
        /// constructor and whenever GetDefaultSocket rebuilds the channel.
        /// </summary>
        protected abstract ISocketAsync CreateSocket();

        /// <summary>
        /// Shared default channel, replaced in place by GetDefaultSocket when it is rebuilt.
        /// </summary>
        private ISocketAsync SocketAsync { get; set; }

        /// <summary>
        /// 端口索引
        /// </summary>
        private ISocketAsync[] TCPSocketAsyncs { get; set; }

        /// <summary>
        /// 端口索引
        /// </summary>
        private ISocketAsync[] UDPSocketAsyncs { get; set; }

        private System.Timers.Timer SocketTimer { get; set; } = null;

        /// <summary>
        /// Picks the channel for one packet and returns null when none is usable yet.
        /// </summary>
        protected virtual ISocketAsync GetSocket(EventLoopData e)
        {
            // With NO_USED_MORE_TCP set, only packets of type 1911 still get a per-port socket;
            // all others go straight to the default channel.
            if (GlobalParameters.NO_USED_MORE_TCP && e.PacketType != 1911u)
            {
                return GetDefaultSocket(e);
            }

            if (e.IPQuintet.Protocol == (byte)ProtocolType.Tcp)
            {
                var socket = GetSocket(e, TCPSocketAsyncs);
                if (socket != null)
                {
                    return socket;
                }

                // TCP packets of type 1911 never fall back to the default channel: if their
                // per-port socket is not ready, the caller gets null.
                if (e.PacketType == 1911u)
                {
                    return null;
                }
            }

            // Reached by non-TCP packets and by TCP packets whose per-port socket is not ready.
            e.Log.Add("使用默认通道");
            return GetDefaultSocket(e);
        }

        private ISocketAsync GetDefaultSocket(EventLoopData e)
        {
            if (SocketAsync == null)
            {
                SocketAsync = CreateSocket();
            }
            // Three seconds without a receive or a send marks the channel broken even if it was
            // Connected, so an idle channel is rebuilt on next use. Example: last send 5 s ago and
            // creation 60 s ago gives SendException, which passes every check below, so the
            // channel is closed and recreated.
            if ((DateTime.Now - SocketAsync.ReceiveTimestamp).TotalSeconds > 3)
            {
                SocketAsync.State = SocketState.ReceTimeout;
            }
            if ((DateTime.Now - SocketAsync.SendTimestamp).TotalSeconds > 3)
            {
                SocketAsync.State = SocketState.SendException;
            }
            if (SocketAsync.State == SocketState.Connected)
            {
                return SocketAsync;
            }
            else if (SocketAsync.State == SocketState.Creating)
            {
                e.Log.Add("通道在创建中....");
                return null;
            }
            else if ((DateTime.Now - SocketAsync.CreateTimestamp).TotalSeconds < 3)
            {
                // Throttles rebuilds: a failed channel is left alone until 3 seconds have passed
                // since its creation.
                e.Log.Add("距离上次创建时间不超过3秒中....");
                return null;
            }

            if (Type == EventLoopType.MovieForward)
            {
                // Only the movie service recreates DNS state before rebuilding the channel.
                GlobalParameters.DnsManager.ReCreate();
            }

            SocketAsync.Close();
            SocketAsync = CreateSocket();
            // CreateSocket connects before returning, so a connect that completes synchronously,
            // as with UDP, gives Connected at once. Otherwise this call returns null, and a later
            // packet picks up the finished connection.
            if (SocketAsync.State == SocketState.Connected)
            {
                return SocketAsync;
            }
            else
            {
                e.Log.Add("新创建通道，还未连接...");
                return null;
            }
        }
        private ISocketAsync GetSocket(EventLoopData e, ISocketAsync[] socketAsyncsBuff)
        {
            // The first packet from a source port creates that slot's socket, unless the combined
            // TCP count of both tunnels is already above MAX_TPC_CONNECT_COUNT; a count equal to
            // the limit is still allowed.
            if (socketAsyncsBuff[e.IPQuintet.SrcPort] == null)
            {
                if (GlobalParameters.MovieLineTunnel.ConnectCount + GlobalParameters.GameLineTunnel.ConnectCount > GlobalParameters.MAX_TPC_CONNECT_COUNT)
                {
                    e.Log.Add($"TCP总连接数已超过 {GlobalParameters.MAX_TPC_CONNECT_COUNT}");
                    return null;
                }
                CreateNewSocketAsync(e, socketAsyncsBuff);
            }

            // Same state rules as GetDefaultSocket but without the 3-second idle checks; the sweep
            // timer handles idle per-port sockets.
            if (socketAsyncsBuff[e.IPQuintet.SrcPort].State == SocketState.Connected)
            {
                return socketAsyncsBuff[e.IPQuintet.SrcPort];
            }
            else if (socketAsyncsBuff[e.IPQuintet.SrcPort].State == SocketState.Creating)
            {
                e.Log.Add("通道在创建中....");
                return null;
            }
            else if ((DateTime.Now - socketAsyncsBuff[e.IPQuintet.SrcPort].CreateTimestamp).TotalSeconds < 3)
            {
                e.Log.Add("距离上次创建时间不超过3秒中....");
                return null;
            }

            // The rebuilt socket replaces the old one in the same slot.
            socketAsyncsBuff[e.IPQuintet.SrcPort].Close();
            CreateNewSocketAsync(e, socketAsyncsBuff);
            if (socketAsyncsBuff[e.IPQuintet.SrcPort].State == SocketState.Connected)
            {
                return socketAsyncsBuff[e.IPQuintet.SrcPort];
            }
            else
            {
                e.Log.Add("新创建通道，还未连接...");
                return null;
            }
        }

        private void CreateNewSocketAsync(EventLoopData e, ISocketAsync[] socketAsyncsBuff)
        {

            // Protocol and tunnel type together choose TCP or UDP and the game or movie tunnel's
            // entrance address and port.
            if (e.IPQuintet.Protocol == (byte)ProtocolType.Tcp && e.TunnelType == LineTunnelType.GAME)
            {
                socketAsyncsBuff[e.IPQuintet.SrcPort] = new TCPSocketAsync(GlobalParameters.GameLineTunnel.Entrance.Dot, GlobalParameters.GameLineTunnel.TCPPort, LineTunnelType.GAME);
            }
            else if (e.TunnelType == LineTunnelType.GAME)
            {
                socketAsyncsBuff[e.IPQuintet.SrcPort] = new UDPSocketAsync(GlobalParameters.GameLineTunnel.Entrance.Dot, GlobalParameters.GameLineTunnel.UDPPort, LineTunnelType.GAME);
            }
            else if (e.IPQuintet.Protocol == (byte)ProtocolType.Tcp && e.TunnelType == LineTunnelType.MOVIE)
            {
                socketAsyncsBuff[e.IPQuintet.SrcPort] = new TCPSocketAsync(GlobalParameters.MovieLineTunnel.Entrance.Dot, GlobalParameters.MovieLineTunnel.TCPPort, LineTunnelType.MOVIE);
            }
            else if (e.TunnelType == LineTunnelType.MOVIE)
            {
                socketAsyncsBuff[e.IPQuintet.SrcPort] = new UDPSocketAsync(GlobalParameters.MovieLineTunnel.Entrance.Dot, GlobalParameters.MovieLineTunnel.UDPPort, LineTunnelType.MOVIE);
            }

            // Connect may complete synchronously and set the state before GetSocket reads it.
            socketAsyncsBuff[e.IPQuintet.SrcPort].Connect();
        }
    }
}
