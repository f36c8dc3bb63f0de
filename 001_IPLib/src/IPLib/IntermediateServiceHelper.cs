using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace IPLib
{
    /// <summary>
    /// 本地中转：重定向到本机监听端口的TCP连接，由这里连到原目的地址并双向转发
    /// </summary>
    public static class IntermediateServiceHelper
    {
        public static bool Enable { get; set; } = false;

        /// <summary>
        /// 本机监听端口
        /// </summary>
        public static ushort ListenPort { get; private set; }

        /// <summary>
        /// 应用源端口 -> 原连接
        /// </summary>
        private static ConcurrentDictionary<ushort, IntermediateIPEndPort> LocalDictionary { get; set; } = new();

        /// <summary>
        /// 中转出口(源端口、目的地址、目的端口) -> 原连接
        /// </summary>
        private static ConcurrentDictionary<IPQuintetToken, IntermediateIPEndPort> ProxyDictionary { get; set; } = new();

        private static TcpListener Listener { get; set; }

        public static void UpdateLocalIntermediateIPEndPort(ushort srcPort, IntermediateIPEndPort ipEndPort)
        {
            LocalDictionary[srcPort] = ipEndPort;
        }

        public static IntermediateIPEndPort GetLocalIntermediateIPEndPort(ushort srcPort)
        {
            return LocalDictionary.TryGetValue(srcPort, out var result) ? result : null;
        }

        public static IntermediateIPEndPort GetProxyIntermediateIPEndPort(ushort srcPort, uint dstIP, ushort dstPort)
        {
            return ProxyDictionary.TryGetValue(new IPQuintetToken(0, srcPort, dstIP, dstPort, 6), out var result) ? result : null;
        }

        public static void Start()
        {
            if (!Enable || Listener != null)
            {
                return;
            }

            //连接被重定向到 127.0.0.1，只在本机回环地址上监听
            Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            ListenPort = (ushort)((IPEndPoint)Listener.LocalEndpoint).Port;
            KLog.INTERMEDIATE($"本地中转监听端口：{ListenPort}");
            new Thread(AcceptLoop) { IsBackground = true }.Start(Listener);
        }

        public static void Stop()
        {
            try
            {
                Listener?.Stop();
            }
            catch { }
            Listener = null;
            LocalDictionary.Clear();
            ProxyDictionary.Clear();
        }

        private static void AcceptLoop(object state)
        {
            TcpListener listener = (TcpListener)state;
            while (true)
            {
                Socket local;
                try
                {
                    local = listener.AcceptSocket();
                }
                catch
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(Connect, local);
            }
        }

        private static void Connect(object state)
        {
            Socket local = (Socket)state;
            Socket remote = null;
            IPQuintetToken key = null;
            try
            {
                var endPort = GetLocalIntermediateIPEndPort((ushort)((IPEndPoint)local.RemoteEndPoint).Port);
                if (endPort == null)
                {
                    KLog.INTERMEDIATE($"{local.RemoteEndPoint} 无原连接");
                    local.Close();
                    return;
                }

                remote = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                remote.Bind(new IPEndPoint(IPAddress.Any, 0));
                key = new IPQuintetToken(0, (ushort)((IPEndPoint)remote.LocalEndPoint).Port, endPort.DstIP, endPort.DstPort, 6);
                ProxyDictionary[key] = endPort;
                remote.Connect(Algorithm.IPAddress.ToDot(endPort.DstIP), endPort.DstPort);
                KLog.INTERMEDIATE($"{endPort} 经本地中转");

                var upload = System.Threading.Tasks.Task.Run(() => Pipe(local, remote));
                Pipe(remote, local);
                upload.Wait();
                local.Close();
                remote.Close();
            }
            catch (Exception ex)
            {
                KLog.INTERMEDIATE($"本地中转异常：{ex.Message}");
                try { local.Close(); } catch { }
                try { remote?.Close(); } catch { }
            }
            finally
            {
                if (key != null)
                {
                    ProxyDictionary.TryRemove(key, out var _);
                }
            }
        }

        private static void Pipe(Socket from, Socket to)
        {
            byte[] buff = new byte[65535];
            try
            {
                int count;
                while ((count = from.Receive(buff)) > 0)
                {
                    to.Send(buff, count, SocketFlags.None);
                }
                to.Shutdown(SocketShutdown.Send);
            }
            catch
            {
                try { from.Close(); } catch { }
                try { to.Close(); } catch { }
            }
        }
    }
}
