/*
 * Measures round-trip delay and loss to a set of servers by sending numbered, encrypted 36-byte
 * probe packets over TCP or UDP and matching the numbers in the replies. Push adds servers to a
 * list that is replaced on each change. Start launches three thread-pool loops that share that
 * list and run while IsStart is true: SendLoop paces probes across servers, ReceiveLoop reads
 * replies and timestamps them, and UpdateLoop expires old UDP probes into the history. Each socket
 * owns a SNIFFER_DELAY that holds pending probes by number and the last 100 finished ones;
 * GetDelayInformation derives average, minimum, maximum, deviation and loss from these. Stop
 * clears the flag and closes the sockets, and a later Start reopens them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace IPLib
{
    /// <summary>
    /// 嗅探器
    /// </summary>
    public class Sniffer
    {
        /// <summary>
        /// Base for one probed server: owns its socket, running probe number and delay record, and
        /// supplies sending, reading, statistics and closing; subclasses only open the socket and
        /// may override IsConnected.
        /// </summary>
        private abstract class ISocket
        {
            public Socket Sockfd { get; set; }
            public ProtocolType Protocol { get; set; }
            /// <summary>
            /// For TCP, SendLoop sends only while this is true, so one probe is outstanding at a
            /// time; it turns false after a successful send and true again when a valid reply is
            /// read.
            /// </summary>
            public bool RecviceOK { get; set; }
            public SnifferUserToken UserToken { get; set; }
            protected uint PackageNumber { get; set; }
            protected SNIFFER_DELAY SnifferDelay { get; set; }
            public ISocket(SnifferUserToken userToken, ProtocolType protocol)
            {
                this.UserToken = userToken;
                // Send increments before packing, so the first probe carries number 2.
                PackageNumber = 1;
                Protocol = protocol;
                RecviceOK = true;
                SnifferDelay = new(protocol);
            }
            public virtual void Send()
            {
                PackageNumber++;
                var buffer = SOCKET_HELPER.PACK(this.UserToken, PackageNumber);
                // Registering the number before sending means a fast reply always finds its
                // pending entry; if the send throws, the entry is still registered and, for UDP,
                // later counts as lost.
                SnifferDelay.Addition(PackageNumber);
                try
                {
                    this.Sockfd.Send(buffer);
                    RecviceOK = false;
                }
                catch (Exception error)
                {
                    Console.WriteLine(error);
                }
            }
            public virtual void Receive()
            {
                try
                {

                    // Nothing is read until a whole 36-byte reply is buffered; partial data is
                    // left for a later pass.
                    if (this.Sockfd.Available < 36) return;
                    var data = new byte[36];

                    if (this.ReadBytes(data, 0, 36) != 36) return;
                    Algorithm.EncryptionAndDecryption.Decryption(data, 0, 36);
                    // After decryption the first field must be the length 36 that PACK writes;
                    // otherwise the reply is dropped without updating anything.
                    if (Algorithm.Bytes.Read.U16(data, 0, true) != 36) return;

                    // The probe number is read from offset 32, where PACK writes it.
                    var number = Algorithm.Bytes.Read.U32(data, 32, true);
                    SnifferDelay.Update(number);
                    RecviceOK = true;
                }
                catch { }
            }

            public virtual bool IsConnected()
            {
                return true;
            }

            /// <summary>
            /// Keeps calling Receive until count bytes have arrived, placing each chunk after the
            /// previous one; returns count on success and -1 as soon as any Receive throws, e.g.
            /// when the non-blocking socket has no data.
            /// </summary>
            private int ReadBytes(byte[] data, int offset, int count)
            {
                int left = count;
                while (left > 0 && this.Sockfd is not null)
                {
                    try
                    {
                        int read = this.Sockfd.Receive(data, offset + count - left, left, SocketFlags.None);
                        left -= read;
                    }
                    catch (Exception error)
                    {
                        Console.WriteLine(error);
                        return -1;
                    }
                }
                return count;
            }

            /// <summary>
            /// Summarises the finished probes in AcceptQueue; any delay of 1000 ms or more counts
            /// as lost and is left out of the delay figures.
            /// </summary>
            public DelayInformation GetDelayInformation()
            {
                DelayInformation token = new() { Port = this.UserToken.Port };
                int total = 0;
                int accpet = 0;
                int lost = 0;
                int delay = 0;
                int mdev = 0;
                int minDelay = 1000;
                int maxDelay = 0;
                foreach (var item in SnifferDelay.AcceptQueue)
                {
                    total++;
                    if (item.Delay >= 1000) lost++;
                    else
                    {
                        accpet++;
                        delay += item.Delay;
                        mdev += item.Delay * item.Delay;
                        if (minDelay > item.Delay) minDelay = item.Delay;
                        if (maxDelay < item.Delay) maxDelay = item.Delay;
                    }
                }

                // With no answered probe, every delay field reports 1000 and loss reports 100.
                if (accpet == 0)
                {
                    token.SendPacketCount = total;
                    token.AveDelay = 1000;
                    token.Lost = 100;
                    token.Mdev = 1000;
                    token.Delay = 1000;
                    token.MinDelay = 1000;
                    token.MaxDelay = 1000;
                }
                else
                {
                    token.SendPacketCount = total;
                    // Example: delays 10 and 30 plus two lost probes give total 4, AveDelay 20 and
                    // Lost 50; Mdev is sqrt of the mean of squares minus the square of the integer
                    // mean, (100+900)/2 - 400 = 100, so 10.
                    token.AveDelay = delay / accpet;
                    token.Lost = (int)((lost * 1.0 / total) * 100.0);
                    token.Mdev = (int)Math.Sqrt(mdev * 1.0 / accpet - token.AveDelay * token.AveDelay);
                    token.Delay = token.AveDelay;
                    token.MinDelay = minDelay;
                    token.MaxDelay = maxDelay;
                }
                token.Port = this.UserToken.Port;
                return token;
            }

            public void Update()
            {
                SnifferDelay.Update();
            }

            public void Close()
            {
                // A null Sockfd marks the entry as closed; Start checks this to rebuild it.
                if (this.Sockfd is null) return;
                try { this.Sockfd.Shutdown(SocketShutdown.Both); } catch { }
                try { this.Sockfd.Close(); } catch { }
                try { Sockfd = null; } catch { }
            }

        }

        /// <summary>
        /// Opens a non-blocking datagram socket on any local port and connects it to the server so
        /// Send and Receive need no address; it keeps the base IsConnected, which always returns
        /// true.
        /// </summary>
        private class UDP : ISocket
        {
            public UDP(SnifferUserToken userToken) : base(userToken, ProtocolType.Udp)
            {
                IPEndPoint ep = new(IPAddress.Any, 0);
                Sockfd = new Socket(ep.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                Sockfd.Bind(ep);
                Sockfd.Blocking = false;
                Sockfd.SendBufferSize = 65536;
                Sockfd.ReceiveBufferSize = 65536;
                var remote = new IPEndPoint(IPAddress.Parse(userToken.ServerIPAddress), userToken.Port);
                Sockfd.BeginConnect(remote, ConnectCallback, null);
            }

            private void ConnectCallback(IAsyncResult ar)
            {
                try { this.Sockfd.EndConnect(ar);} catch { }
            }
        }

        /// <summary>
        /// Opens a non-blocking stream socket with Nagle disabled and connects asynchronously; it
        /// reports connected only after EndConnect succeeds in the callback.
        /// </summary>
        private class TCP : ISocket
        {
            private bool IsConnect { get; set; }
            public TCP(SnifferUserToken userToken) : base(userToken, ProtocolType.Tcp)
            {
                IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);
                Sockfd = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                Sockfd.Bind(ep);
                Sockfd.NoDelay = true;
                Sockfd.Blocking = false;
                Sockfd.SendBufferSize = 65536;
                Sockfd.ReceiveBufferSize = 65536;
                IsConnect = false;
                var remote = new IPEndPoint(IPAddress.Parse(userToken.ServerIPAddress), userToken.Port);
                Sockfd.BeginConnect(remote, ConnectCallback, null);
            }

            public override bool IsConnected()
            {
                return IsConnect;
            }

            private void ConnectCallback(IAsyncResult ar)
            {
                try
                {
                    if (Sockfd is not null) this.Sockfd.EndConnect(ar);
                    // If EndConnect throws, IsConnect stays false, so the loops never send to or
                    // read from this server.
                    IsConnect = true;
                }
                catch { }
            }
        }


        //连接池
        private List<ISocket> L { get; set; }

        //探测类型
        private SNIFFER_TYPE SnifferType { get; set; }

        //最大测试记录条目数
        private const int MAX_ACCEPT_COUNT = 100;

        //发送速率
        private const int SEND_PACKET_COUNT = 100;
        private const int USED_TIME_SECOND = 3;//send in seconds 3

        /// <summary>
        /// Builds the 36-byte probe: length 36 at offset 0, fixed bytes and zero fields, UID at 8,
        /// the server address value at 12 and 20, and the probe number at 32, then encrypts all 36
        /// bytes in place.
        /// </summary>
        private static class SOCKET_HELPER
        {
            public static byte[] PACK(SnifferUserToken userToken, uint number)
            {
                byte[] buffer = new byte[36];
                Algorithm.Bytes.Write.U16(buffer, 0, 36);
                Algorithm.Bytes.Write.U08(buffer, 2, 3);
                Algorithm.Bytes.Write.U08(buffer, 3, 0);
                Algorithm.Bytes.Write.U16(buffer, 4, 0);
                Algorithm.Bytes.Write.U08(buffer, 6, 0);
                Algorithm.Bytes.Write.U08(buffer, 7, 0);
                Algorithm.Bytes.Write.U32(buffer, 8, userToken.UID, true);
                Algorithm.Bytes.Write.U32(buffer, 12, userToken.UAddr, true);
                Algorithm.Bytes.Write.U32(buffer, 16, 0, true);
                Algorithm.Bytes.Write.U32(buffer, 20, userToken.UAddr, true);
                Algorithm.Bytes.Write.U32(buffer, 24, 0, true);
                Algorithm.Bytes.Write.U16(buffer, 28, 0);
                Algorithm.Bytes.Write.U16(buffer, 30, 0);
                Algorithm.Bytes.Write.U32(buffer, 32, number, true);
                Algorithm.EncryptionAndDecryption.Encryption(buffer, 0, (uint)buffer.Length);
                return buffer;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Sniffer(SNIFFER_TYPE tYPE = SNIFFER_TYPE.QUICK)
        {
            L = new();
            IsStart = false;
            SnifferType = tYPE;
        }

        /// <summary>
        /// 启动标志
        /// </summary>
        public bool IsStart { get; set; }

        /// <summary>
        /// 增加嗅探服务器
        /// </summary>
        /// <param name="token"></param>
        /// <param name="protocol"></param>
        public void Push(SnifferUserToken token, ProtocolType protocol)
        {
            // A server already present with the same address and port is ignored, whatever
            // protocol is requested.
            foreach (var item in L)
                if (token.ServerIPAddress == item.UserToken.ServerIPAddress && token.Port == item.UserToken.Port)
                    return;
            //复制后替换，不影响正在遍历的探测循环
            if (protocol == ProtocolType.Tcp)
                L = new(L) { new TCP(token) };
            else
                L = new(L) { new UDP(token) };
        }

        /// <summary>
        /// 开始探测
        /// </summary>
        public void Start()
        {
            if (IsStart)
                return;
            //停止时已关闭的连接重新创建
            L = L.ConvertAll(item => item.Sockfd is not null ? item : item.Protocol == ProtocolType.Tcp ? new TCP(item.UserToken) : (ISocket)new UDP(item.UserToken));
            // The flag is set before the loops are queued because each loop exits as soon as it
            // reads false.
            IsStart = true;
            ThreadPool.QueueUserWorkItem(SendLoop);
            ThreadPool.QueueUserWorkItem(ReceiveLoop);
            ThreadPool.QueueUserWorkItem(UpdateLoop);
        }

        private void ReceiveLoop(object state)
        {
            while (this.IsStart)
            {
                try
                {
                    List<Socket> readSockets = new();
                    foreach (var item in L)
                        if (item.IsConnected())
                            readSockets.Add(item.Sockfd);
                    if (readSockets.Count == 0)
                    {
                        // With no connected socket, e.g. while TCP connects are still pending, the
                        // loop sleeps 1 ms and rebuilds the list.
                        Thread.Sleep(1);
                        continue;
                    }
                    // Socket.Select takes microseconds, so this waits at most 1 ms; Select trims
                    // readSockets, so readiness is checked again per item with a zero-timeout
                    // Poll.
                    Socket.Select(readSockets, null, null, 1000);
                    foreach (var item in L)
                    {
                        if (item.IsConnected() && item.Sockfd.Poll(0, SelectMode.SelectRead))
                            item.Receive();
                    }
                }
                catch (Exception error)
                {
                    Console.WriteLine(error);
                }
            }
        }

        /// <summary>
        /// Roughly every 100 ms lets each socket expire old probes; only UDP records act on this
        /// call.
        /// </summary>
        private void UpdateLoop(object state)
        {
            while (IsStart)
            {
                foreach (var item in L)
                    item.Update();
                Thread.Sleep(100);
            }
        }

        private void SendLoop(object state)
        {
            const int SEND_PACKET_TIME_MS = 3000;//最大发送周期
            var timestamp = Stopwatch.GetTimestamp();
            Thread.Sleep(100);
            // Sleeping 100 ms and dividing the elapsed Stopwatch ticks by 100 estimates ticks per
            // millisecond.
            var interval = (Stopwatch.GetTimestamp() - timestamp) / 100;
            // Each server gets an equal slot so one pass takes about 2900/100 ms; e.g. with 2
            // servers one_interval is 14.5 ms of ticks, about 29 ms per pass. The server count is
            // read once here, so servers pushed later do not change it.
            var one_interval = (SEND_PACKET_TIME_MS - 100) * interval / (100 * Math.Max(L.Count, 1));

            while (IsStart)
            {
                foreach (var item in L)
                {
                    var timestamp_each_loop = Stopwatch.GetTimestamp();
                    if (!item.IsConnected())
                        continue;
                    if (item.Protocol == ProtocolType.Tcp && !item.RecviceOK)
                        continue;
                    item.Send();
                    while (true)
                    {
                        // Spins until this server's slot has elapsed since it was reached; servers
                        // skipped above use no slot.
                        if(Stopwatch.GetTimestamp() - timestamp_each_loop >= one_interval)
                            break;
                        Thread.SpinWait(1);
                    }
                }

                // QUICK starts the next pass after 1 ms; other types wait 200 ms between passes.
                if (SnifferType == SNIFFER_TYPE.QUICK)
                {
                    Thread.Sleep(1);
                    continue;
                }
                else
                {
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// 停止探测
        /// </summary>
        public void Stop()
        {
            try
            {
                this.IsStart = false;
                // The 150 ms pause gives the loops a chance to see the cleared flag before sockets
                // are closed; UpdateLoop rechecks it after each 100 ms sleep.
                Thread.Sleep(150);
                foreach (var item in L)
                {
                    item.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// 获得某一服务器的延迟信息
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public DelayInformation GetDelayInformation(string ipAddress, ushort port)
        {
            foreach (var item in L)
            {
                if (item.UserToken.ServerIPAddress == ipAddress && item.UserToken.Port == port)
                    return item.GetDelayInformation();
            }
            // When no server matches both address and port, a default DelayInformation is
            // returned.
            return new();
        }

        /// <summary>
        /// 获得最优服务器的延迟信息
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public DelayInformation GetDelayInformation(string ipAddress)
        {
            DelayInformation token = new();
            foreach (var item in L)
            {
                if (item.UserToken.ServerIPAddress == ipAddress)
                {
                    var token2 = item.GetDelayInformation();
                    // Keeps the server with the lowest Delay + 10 * Lost; e.g. 50 ms with 2% loss
                    // scores 70 and beats 40 ms with 5% loss (90). Only a strictly lower score
                    // replaces, so ties keep the earlier entry, and the default DelayInformation
                    // it starts from takes part in the comparison.
                    if (token.Delay + token.Lost * 10 > token2.Delay + token2.Lost * 10)
                        token = token2;
                }
            }
            return token;
        }

        /// <summary>
        /// 探测模式
        /// </summary>
        private class SNIFFER_DELAY
        {
            /// <summary>
            /// One probe: its number, send time and delay, which starts at 1000 ms so an unanswered
            /// probe counts as lost.
            /// </summary>
            public class DATA_BLOCK
            {
                public uint Number { get; set; }
                public DateTime SendTime { get; set; }
                public int Delay { get; set; }

                public DATA_BLOCK(uint number)
                {
                    Number = number;
                    SendTime = DateTime.Now;
                    Delay = 1000;
                }
            }

            private ProtocolType Protocol { get; set; }
            /// <summary>
            /// Pending probes keyed by number; a repeated number is ignored by TryAdd.
            /// </summary>
            private readonly ConcurrentDictionary<uint, DATA_BLOCK> CacheDictionary = new();
            /// <summary>
            /// Finished probes, capped at MAX_ACCEPT_COUNT by dropping the oldest before each
            /// enqueue.
            /// </summary>
            public readonly ConcurrentQueue<DATA_BLOCK> AcceptQueue = new();
            public SNIFFER_DELAY(ProtocolType protocol)
            {
                this.Protocol = protocol;
            }

            public void Addition(uint number)
            {
                CacheDictionary.TryAdd(number, new(number));
            }

            /// <summary>
            /// For UDP a probe leaves the pending set only here, once 1000 ms have passed since
            /// sending, carrying whatever delay a reply set, or 1000.
            /// </summary>
            public void Update()
            {
                if (this.Protocol != ProtocolType.Udp) return;
                foreach (var item in CacheDictionary)
                {
                    var timespan = DateTime.Now - item.Value.SendTime;
                    if (timespan.TotalMilliseconds >= 1000)
                    {
                        if (CacheDictionary.TryRemove(item.Key, out var value))
                        {
                            if (AcceptQueue.Count >= MAX_ACCEPT_COUNT)
                            {
                                AcceptQueue.TryDequeue(out var drop);
                            }
                            AcceptQueue.Enqueue(value);
                        }
                    }
                }
            }

            /// <summary>
            /// Records the reply delay. For TCP the probe moves to the history at once; for UDP it
            /// stays pending until Update() expires it, so a reply after expiry is ignored, and one
            /// arriving after 1000 ms but before expiry still sets a delay counted as lost.
            /// </summary>
            public void Update(uint number)
            {
                try
                {
                    if (!CacheDictionary.ContainsKey(number)) return;
                    if (!CacheDictionary.TryGetValue(number, out var value)) return;
                    value.Delay = (int)(DateTime.Now - value.SendTime).TotalMilliseconds;
                    if (this.Protocol != ProtocolType.Tcp) return;
                    if (!CacheDictionary.TryRemove(number, out value)) return;
                    if (AcceptQueue.Count >= MAX_ACCEPT_COUNT)
                    {
                        AcceptQueue.TryDequeue(out var drop);
                    }
                    AcceptQueue.Enqueue(value);
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Identifies a server to probe; UAddr is derived from the address string once in the
    /// constructor and written into every probe, so a later change to ServerIPAddress does not
    /// update it.
    /// </summary>
    public class SnifferUserToken
    {
        public string ServerIPAddress { get; set; }
        public ushort Port { get; set; }
        public uint UID { get; set; }
        public uint UAddr { get; set; }
        public SnifferUserToken(string serverIPAddress, ushort port, uint uid)
        {
            ServerIPAddress = serverIPAddress;
            Port = port;
            UID = uid;
            UAddr = Algorithm.IPAddress.ToU32(serverIPAddress);
        }
    }
}
