/*
 * Base class for tunnel sockets: it creates, connects, sends on, receives on and closes one
 * Socket, and leaves frame parsing to ProcessReceive in subclasses. Connect binds a system-chosen
 * local port and starts an asynchronous connect. ConnectCallback then marks the socket Connected,
 * counts TCP connections per tunnel and starts the receive loop. Send queues buffers and drains
 * them one at a time through one SocketAsyncEventArgs, and send and receive completions both
 * return through IO_Completed. Failures are caught and recorded in State, which the forward
 * services read to reuse or rebuild the socket; only the first Close call does the teardown.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;


namespace IPLib
{
    public abstract class ISocketAsync
    {
        /// <summary>
        /// Set at construction; the forward services will not rebuild a socket within 3 seconds of
        /// this time.
        /// </summary>
        public DateTime CreateTimestamp { get; set; }
        /// <summary>
        /// Refreshed by subclasses when data arrives; the default channel is marked ReceTimeout
        /// after 3 seconds without a refresh.
        /// </summary>
        public DateTime ReceiveTimestamp { get; set; }
        /// <summary>
        /// Refreshed after each successful send; it drives the 3-second default-channel check and
        /// the 300-second per-port sweep.
        /// </summary>
        public DateTime SendTimestamp { get; set; }
        protected Socket Socket { get; set; } = null;
        public SocketState State { get; set; }
        protected SocketAsyncEventArgs RecvAsyncEventArgs { get; set; } = null;
        protected SocketAsyncEventArgs SendAsyncEventArgs { get; set; } = null;
        /// <summary>
        /// Makes sure the teardown in Close runs only once.
        /// </summary>
        private bool IsClosed { get; set; } = false;
        /// <summary>
        /// True only between a successful connect and Close; tells Close whether this socket is
        /// included in its tunnel's TCP ConnectCount.
        /// </summary>
        private bool IsConnecting { get; set; } = false;
        /// <summary>
        /// True while a send is in flight, so OnSending sends one queued buffer at a time.
        /// </summary>
        private bool IsSend { get; set; } = false;
        /// <summary>
        /// Outgoing buffers waiting to be sent, in first-in, first-out order.
        /// </summary>
        protected ConcurrentQueue<byte[]> _Queue { get; set; } = null;
        protected SocketType SocketType { get; set; }
        public ProtocolType ProtocolType { get; set; }
        /// <summary>
        /// 接收缓冲区
        /// </summary>
        protected byte[] RecvBuffer { get; set; } = new byte[65535];
        /// <summary>
        /// 发送缓冲区
        /// </summary>
        protected byte[] SendBuffer { get; set; } = new byte[65535];

        protected string ServerAddress { get; set; } = null;
        protected ushort ServerPort { get; set; } = 0;
        /// <summary>
        /// Local port and protocol of this socket, attached to frames received on it; set at the
        /// end of ConnectCallback.
        /// </summary>
        protected PortProtocolToken PortProtocolToken { get; set; } = null;

        protected LineTunnelType TunnelType { get; set; }

        /// <summary>
        /// Only records settings and starts in Creating; no Socket exists until Connect.
        /// </summary>
        public ISocketAsync(SocketType socketType, ProtocolType protocolType,  string serverAddress, ushort serverPort, LineTunnelType tunnelType)
        {
            this.SocketType = socketType;
            ProtocolType = protocolType;
            this.ServerAddress = serverAddress;
            this.ServerPort = serverPort;
            this.State = SocketState.Creating;
            TunnelType = tunnelType;
            IsSend = false;

            CreateTimestamp = DateTime.Now;
            ReceiveTimestamp = DateTime.Now;
            SendTimestamp = DateTime.Now;
            _Queue = new ConcurrentQueue<byte[]>();
        }

        /// <summary>
        /// True when buffers are still waiting in the send queue.
        /// </summary>
        public bool HavePackageCache()
        {
            if (_Queue != null && _Queue.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any exception becomes SendException instead of reaching the caller, for example after
        /// Close has set the queue to null.
        /// </summary>
        public void Send(byte[] buff)
        {
            try
            {
                _Queue.Enqueue(buff);
                OnSending();
            }
            catch
            {
                State = SocketState.SendException;
            }
        }

        private void OnSending()
        {
            try
            {
                // Locking on the send args makes the IsSend test-and-set atomic, so two callers
                // cannot both start a send.
                lock (SendAsyncEventArgs)
                {
                    if (IsSend)
                    {
                        return;
                    }
                    if (_Queue.Count == 0)
                    {
                        return;
                    }
                    IsSend = true;
                }
                // If the queue emptied between the count check and this dequeue, the flag is
                // released.
                if (!_Queue.TryDequeue(out byte[] buff))
                {
                    IsSend = false;
                    return;
                }
                // Copies into SendBuffer, which SendAsyncEventArgs points at since Connect. A
                // buffer longer than 65535 bytes makes CopyTo throw, and that is recorded as
                // SendException.
                buff.CopyTo(SendBuffer, 0);
                SendAsyncEventArgs.SetBuffer(0, buff.Length);

                bool willRaiseEvent = Socket.SendAsync(SendAsyncEventArgs);
                // A synchronous completion raises no Completed event, so its result is handled
                // here.
                if (!willRaiseEvent)
                {
                    ProcessSend(SendAsyncEventArgs);
                }
            }
            catch (Exception exc)
            {
                State = SocketState.SendException;
                KLog.ERROR($"{exc}");
            }
        }

        private void ProcessSend(SocketAsyncEventArgs sendAsyncEventArgs)
        {
            try
            {
                // On success the flag is released and the next queued buffer is sent, chaining
                // until the queue is empty.
                if (sendAsyncEventArgs.SocketError == SocketError.Success)
                {
                    this.SendTimestamp = DateTime.Now;
                    IsSend = false;
                    OnSending();
                }
                else
                {
                    State = SocketState.SendException;
                }
            }
            catch
            {
                State = SocketState.SendException;
            }
        }

        protected void StartRecv(SocketAsyncEventArgs e)
        {
            try
            {
                // Ends the receive loop once any non-Connected state has been set.
                if (State != SocketState.Connected)
                {
                    return;
                }
                bool willRaiseEvent = Socket.ReceiveAsync(e);
                if (!willRaiseEvent)
                {
                    //同步完成时交给线程池处理，避免接收与处理互相递归
                    System.Threading.ThreadPool.QueueUserWorkItem(_ => OnReceiveCompleted(e));
                }
            }
            catch (Exception exc)
            {
                State = SocketState.RecvException;
                KLog.ERROR($"{exc}");
            }
        }

        private void OnReceiveCompleted(SocketAsyncEventArgs e)
        {
            try
            {
                // Zero bytes means the peer closed the connection, which is treated as a receive
                // error.
                if (e.SocketError != SocketError.Success || e.BytesTransferred <= 0)
                {
                    State = SocketState.RecvException;
                    return;
                }

                ProcessReceive(e);
                // Re-arms the same args for the next receive after the data has been handed off.
                StartRecv(e);
            }
            catch
            {
                State = SocketState.RecvException;
            }
        }

        protected abstract void ProcessReceive(SocketAsyncEventArgs e);

        /// <summary>
        /// Shared Completed handler for both args objects; LastOperation tells which kind of
        /// operation finished.
        /// </summary>
        private void IO_Completed(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                switch (e.LastOperation)
                {
                    case SocketAsyncOperation.Receive:
                        OnReceiveCompleted(e);
                        break;
                    case SocketAsyncOperation.Send:
                        ProcessSend(e);
                        break;
                    default:
                        State = SocketState.OtherException;
                        break;
                }
            }
            catch
            {
                State = SocketState.OtherException;
            }
        }


        public void Connect()
        {
            try
            {
                // Port 0 lets the system choose a free local port.
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, 0);
                Socket = new Socket(localEndPoint.AddressFamily, SocketType, ProtocolType);
                Socket.Bind(localEndPoint);
            }
            catch (Exception exc)
            {
                State = SocketState.CreateException;
                KLog.ERROR($"{exc}");
                return;
            }

            try
            {
                SendAsyncEventArgs = new SocketAsyncEventArgs();
                SendAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(IO_Completed);
                // Points the send args at SendBuffer once; OnSending then changes only offset and
                // count.
                SendAsyncEventArgs.SetBuffer(SendBuffer, 0, 65535);

            }
            catch
            {
                State = SocketState.SendException;
            }

            try
            {
                // ServerAddress must be a literal IP, because IPAddress.Parse throws on a host
                // name, which ends in ConnectException.
                IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Parse(ServerAddress), ServerPort);
                IAsyncResult result = Socket.BeginConnect(remoteEndPoint, new AsyncCallback(ConnectCallback), null);
                // Mono 对同步完成的连接(UDP)不回调
                if (result.CompletedSynchronously && State == SocketState.Creating)
                {
                    // Requiring State to still be Creating skips this call when the callback has
                    // already run and changed the state.
                    ConnectCallback(result);
                }
            }
            catch (Exception exc)
            {
                State = SocketState.ConnectException;
                KLog.ERROR($"{exc}");
            }

        }

        public void Close()
        {
            if (IsClosed)
            {
                return;
            }

            // Double-checked flag: the unlocked test is a quick exit, and the locked test lets
            // only the first caller go on.
            lock (this)
            {
                if (IsClosed)
                {
                    return;
                }

                IsClosed = true;
            }

            // Undoes the ConnectCount increment that ConnectCallback made for TCP sockets, keeping
            // each tunnel's total in step with its open connections.
            if (IsConnecting)
            {
                IsConnecting = false;
                if (TunnelType == LineTunnelType.GAME && ProtocolType == ProtocolType.Tcp)
                {
                    GlobalParameters.GameLineTunnel.ConnectCount -= 1;
                }
                else if (TunnelType == LineTunnelType.MOVIE && ProtocolType == ProtocolType.Tcp)
                {
                    GlobalParameters.MovieLineTunnel.ConnectCount -= 1;
                }
            }

            try
            {
                // Reading endpoints can throw for a socket that never connected; that is ignored
                // because it only affects the log line.
                var tarEndPoint = (IPEndPoint)Socket.RemoteEndPoint;
                var localEndPoint = (IPEndPoint)Socket.LocalEndPoint;
                KLog.EVENTLOOP($"{localEndPoint.Address.ToString()}:{localEndPoint.Port} -> {tarEndPoint.Address.ToString()}:{tarEndPoint.Port} 已关闭");
            }
            catch { }


            try { RecvAsyncEventArgs?.Dispose(); } catch { }
            try { RecvAsyncEventArgs = null; } catch { }
            try { SendAsyncEventArgs?.Dispose(); } catch { }
            try { SendAsyncEventArgs = null; } catch { }
            RecvBuffer = null;
            SendBuffer = null;
            try
            {
                // Pending buffers are dropped here; any Send after this point fails into
                // SendException.
                while (!_Queue.IsEmpty)
                {
                    if (!_Queue.TryDequeue(out byte[] buff))
                    {
                        break;
                    }
                }
                _Queue = null;
            }
            catch { }

            // Shuts down both directions, then closes; errors such as shutting down an unconnected
            // socket are ignored.
            try { Socket?.Shutdown(SocketShutdown.Both); } catch { }
            try { Socket?.Close(); } catch { }
            try { Socket = null; } catch { }
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // EndConnect throws if the connect failed, which leaves ConnectException and
                // starts no receive loop.
                Socket.EndConnect(ar);

                var tarEndPoint = (IPEndPoint)Socket.RemoteEndPoint;
                var localEndPoint = (IPEndPoint)Socket.LocalEndPoint;
                KLog.EVENTLOOP($"{localEndPoint.Address.ToString()}:{localEndPoint.Port} -> {tarEndPoint.Address.ToString()}:{tarEndPoint.Port} 已连接");
            }
            catch (Exception exc)
            {
                State = SocketState.ConnectException;
                KLog.ERROR($"{exc}");
                return;
            }

            // Set before receiving starts, because StartRecv does nothing unless the state is
            // Connected.
            State = SocketState.Connected;

            try
            {
                IsConnecting = true;
                // Only TCP sockets count toward the per-tunnel ConnectCount that GetSocket
                // compares with MAX_TPC_CONNECT_COUNT.
                if (TunnelType == LineTunnelType.GAME && ProtocolType == ProtocolType.Tcp)
                {
                    GlobalParameters.GameLineTunnel.ConnectCount += 1;
                }
                else if (TunnelType == LineTunnelType.MOVIE && ProtocolType == ProtocolType.Tcp)
                {
                    GlobalParameters.MovieLineTunnel.ConnectCount += 1;
                }

            }
            catch { }
            try
            {
                // Receive args are created only after connecting, over the 65535 bytes of
                // RecvBuffer.
                RecvAsyncEventArgs = new SocketAsyncEventArgs();
                RecvAsyncEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(IO_Completed);
                RecvAsyncEventArgs.SetBuffer(RecvBuffer, 0, 65535);
                StartRecv(RecvAsyncEventArgs);
            }
            catch (Exception exc)
            {
                State = SocketState.RecvException;
                KLog.ERROR($"{exc}");
                return;
            }

            try
            {
                var localEndPoint = (IPEndPoint)Socket.LocalEndPoint;
                // Local port plus protocol number identify this socket on the frames it receives.
                this.PortProtocolToken = new PortProtocolToken((ushort)localEndPoint.Port, (byte)ProtocolType);

            }
            catch (Exception exc)
            {
                State = SocketState.OtherException;
                KLog.ERROR($"{exc}");
            }
        }
    }
}
