/*
 * Runs a local UDP socket that resends intercepted DNS queries to their original servers and
 * learns addresses from the replies. Create binds the socket and starts a background receive loop.
 * Send records each query as pending, and the loop accepts only a reply matching a pending server,
 * port and transaction ID, then stores the first A record under the queried name. The other
 * dictionaries are concurrent lookup tables whose getters return 0 for unknown keys.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace IPLib
{
    public class LocalDnsManager
    {
        /// <summary>
        /// Reads 0 whenever local DNS is off or the socket is down; DnsFliterService calls Send and
        /// UpdateDomainQueryTime only when this is non-zero.
        /// </summary>
        public int LocalDnsPort
        {
            get
            {
                if (!GlobalParameters.LOCAL_DNS)
                {
                    return 0;
                }

                return _LocalDnsPort;
            }
            set => _LocalDnsPort = value;
        }
        private int _LocalDnsPort;

        /// <summary>
        /// 创建时发送一次数据以绑定本地端口的地址
        /// </summary>
        public static string BindAddress { get; set; } = "114.114.114.114";

        private UdpClient DnsSocket { get; set; }

        private bool _IsStart;

        private SocketAsyncEventArgs RecvAsyncEventArgs { get; set; }

        private ConcurrentDictionary<string, uint> DomainParseLocalIPDictionary { get; set; }

        /// <summary>
        /// Keyed by local address with the remote address as value, the reverse of
        /// UpdateLocalIPMapping's parameter order.
        /// </summary>
        private ConcurrentDictionary<uint, uint> LocalIPMapping { get; set; }

        private ConcurrentDictionary<IPQuintetToken, uint> SendPacketDictionary { get; set; }

        private ConcurrentDictionary<IPQuintetToken, uint> RecvPacketDictionary { get; set; }


        /// <summary>
        /// Holds the time each domain was first seen; UpdateDomainQueryTime never refreshes an
        /// existing entry.
        /// </summary>
        private ConcurrentDictionary<string, DateTime> FirstDomainQueryTimeDictionary { get; set; }

        /// <summary>
        /// 已发出、尚未应答的查询：DNS服务器地址:端口#事务ID
        /// </summary>
        private ConcurrentDictionary<string, bool> PendingQueryDictionary { get; set; } = new ConcurrentDictionary<string, bool>();

        private byte[] RecvBuffer { get; set; } = new byte[65535];
        public LocalDnsManager()
        {
            DomainParseLocalIPDictionary = new ConcurrentDictionary<string, uint>();
            LocalIPMapping = new ConcurrentDictionary<uint, uint>();
            SendPacketDictionary = new ConcurrentDictionary<IPQuintetToken, uint>();
            RecvPacketDictionary = new ConcurrentDictionary<IPQuintetToken, uint>();
            FirstDomainQueryTimeDictionary = new ConcurrentDictionary<string, DateTime>();
            Create();
        }

        public void UpdateDomainQueryTime(string domain)
        {
            if (!FirstDomainQueryTimeDictionary.ContainsKey(domain))
            {
                FirstDomainQueryTimeDictionary.TryAdd(domain, DateTime.Now);
            }
        }

        /// <summary>
        /// True for a domain never recorded or first recorded more than 100 ms ago: recorded at T,
        /// a call at T+50 ms gives false and one at T+150 ms gives true.
        /// </summary>
        public bool IsFirstDomainQueryTimeLong(string domain)
        {
            if (!FirstDomainQueryTimeDictionary.ContainsKey(domain))
            {
                return true;
            }

            if ((DateTime.Now - FirstDomainQueryTimeDictionary[domain]).TotalMilliseconds > 100)
            {
                return true;
            }

            return false;
        }

        public uint GetDomainLocalIP(string domain)
        {
            if (!DomainParseLocalIPDictionary.ContainsKey(domain))
            {
                return 0;
            }

            return DomainParseLocalIPDictionary[domain];
        }

        public void UpdateLocalIPMapping(uint remoteIP, uint localIP)
        {
            if (LocalIPMapping.ContainsKey(localIP))
            {
                LocalIPMapping[localIP] = remoteIP;
                return;
            }

            LocalIPMapping.TryAdd(localIP, remoteIP);
        }

        public uint GetLocalIPMapping(uint localIP)
        {
            if (!LocalIPMapping.ContainsKey(localIP))
            {
                return 0;
            }

            return LocalIPMapping[localIP];
        }

        public void UpdateSendPacketDictionary(IPQuintetToken iPQuintetToken, uint ip)
        {
            if (SendPacketDictionary.ContainsKey(iPQuintetToken))
            {
                SendPacketDictionary[iPQuintetToken] = ip;
                return;
            }
            SendPacketDictionary.TryAdd(iPQuintetToken, ip);
        }

        public void UpdateRecvPacketDictionary(IPQuintetToken iPQuintetToken, uint ip)
        {
            if (RecvPacketDictionary.ContainsKey(iPQuintetToken))
            {
                RecvPacketDictionary[iPQuintetToken] = ip;
                return;
            }
            RecvPacketDictionary.TryAdd(iPQuintetToken, ip);

        }

        public uint GetSendPacketDictionary(IPQuintetToken iPQuintetToken)
        {
            if (!SendPacketDictionary.ContainsKey(iPQuintetToken))
            {
                return 0;
            }

            return SendPacketDictionary[iPQuintetToken];
        }

        public uint GetRecvPacketDictionary(IPQuintetToken iPQuintetToken)
        {
            if (!RecvPacketDictionary.ContainsKey(iPQuintetToken))
            {
                return 0;
            }

            return RecvPacketDictionary[iPQuintetToken];
        }

        /// <summary>
        /// Returns at once, because the restart runs on a task. For at least the 500 ms pause
        /// LocalDnsPort reads 0, so DnsFliterService marks redirected queries End instead of
        /// resending them.
        /// </summary>
        public void ReCreate()
        {
            KLog.XDNS("重新创建本地DNS通道");
            Task.Factory.StartNew(() =>
            {
                StopClear();
                Thread.Sleep(500);
                Create();
            });
        }

        private void Create()
        {
            try
            {
                DnsSocket = new UdpClient();
                // A UdpClient built without an endpoint has no local port until its first send, so
                // LocalEndPoint is read only after this call.
                DnsSocket.Send(new byte[64], 64, BindAddress, 9999);
                LocalDnsPort = ((IPEndPoint)DnsSocket.Client.LocalEndPoint).Port;
                KLog.XDNS($"本地DNS服务器监听端口：{((IPEndPoint)DnsSocket.Client.LocalEndPoint).Address.ToString()}:{LocalDnsPort}");
                _IsStart = true;
                Thread th = new Thread(ReceiveMessageLoop);
                th.IsBackground = true;
                th.Start();
            }
            catch (Exception ex)
            {
                // On failure the port stays 0 and _IsStart is not set, so no receive loop starts.
                KLog.XDNS("创建本地DNS服务器失败！" + ex.Message);
                DnsSocket?.Close();
                LocalDnsPort = 0;
            }

        }

        public void Send(EventLoopData e)
        {
            try
            {
                string ip = Algorithm.IPAddress.ToDot(e.IPQuintet.DstIP);
                ushort port = e.IPQuintet.DstPort;
                // The 28 bytes are the 20-byte IP header and the 8-byte UDP header, so what is
                // copied is the DNS message itself.
                uint dnsLength = e.IPPacketLength - 28;
                byte[] dnsPacket = new byte[dnsLength];
                Array.Copy(e.Buff, e.IPStartingOffset + 28, dnsPacket, 0, dnsLength);
                // The key is stored before sending, so a fast reply can find it: server A, port 53
                // and transaction ID 0x1234 give "A:53#4660". A failed send is only logged and
                // leaves the key in place.
                PendingQueryDictionary[$"{ip}:{port}#{Algorithm.Bytes.Read.U16(dnsPacket, 0, true)}"] = true;
                DnsSocket.Send(dnsPacket, (int)dnsLength, ip, port);
            }
            catch (Exception ex)
            {
                KLog.XDNS($"发送数据异常：{ex}");
            }
        }

        private void ReceiveMessageLoop()
        {
            while (_IsStart)
            {
                try
                {
                    IPEndPoint point = null;
                    byte[] buff = DnsSocket.Receive(ref point);
                    //只接受已发出查询的服务器对该查询的应答
                    if (buff == null || buff.Length < 2 || !PendingQueryDictionary.TryRemove($"{point}#{Algorithm.Bytes.Read.U16(buff, 0, true)}", out _))
                    {
                        continue;
                    }
                    KLog.XDNS($"接收 {buff.Length} 字节数据");
                    ParseReceiveDns(buff);
                }
                catch
                {
                }
            }

            KLog.XDNS("DNS停止接收数据");
        }

        public void StopClear()
        {
            // Clearing the flag first lets the receive loop end: closing the socket makes the
            // blocking Receive throw, the empty catch swallows that, and the while test then
            // fails.
            _IsStart = false;
            try
            {
                DnsSocket.Close();
            }
            catch
            {

            }

            LocalDnsPort = 0;
        }

        /// <summary>
        /// Walks the 12-byte DNS header, then the question name with its 4 bytes of type and class,
        /// then each answer: name, type, class, TTL, RDLENGTH at +8 and data at +10. With a 17-byte
        /// question name, answers start at 33. The first A record is added or replaces the stored
        /// address for the question name, and ends the walk. Other records are skipped by name
        /// length + 10 + RDLENGTH. A zero answer count stores nothing, and malformed data is caught
        /// and logged.
        /// </summary>
        private void ParseReceiveDns(byte[] data)
        {
            try
            {
                uint size = (uint)data.Length;
                uint offset = 0;

                uint currentOffset = 12;
                DNSName queryName = DNSHelper.ReadDNSName(data, size, currentOffset, offset);
                currentOffset += queryName.length + 4;
                ushort answers = Algorithm.Bytes.Read.U16(data, 6, true);

                for (int i = 0; i < answers; i++)
                {
                    DNSName answerName = DNSHelper.ReadDNSName(data, size, currentOffset, offset);
                    ushort recordType = Algorithm.Bytes.Read.U16(data, currentOffset + answerName.length, true);
                    ushort RDLENGTH = Algorithm.Bytes.Read.U16(data, currentOffset + answerName.length + 8, true);
                    uint currentOffsetEx = currentOffset + answerName.length + 10;
                    if (recordType == CONSTANTS.DNS.TYPE.A)
                    {
                        uint IP = Algorithm.Bytes.Read.U32(data, currentOffsetEx, true);
                        if (DomainParseLocalIPDictionary.ContainsKey(queryName.Name))
                        {
                            DomainParseLocalIPDictionary[queryName.Name] = IP;
                            KLog.XDNS(queryName.Name + " 更新IP地址 " + Algorithm.IPAddress.ToDot(IP));
                            break;
                        }

                        DomainParseLocalIPDictionary.TryAdd(queryName.Name, IP);
                        KLog.XDNS(queryName.Name + " 添加IP地址 " + Algorithm.IPAddress.ToDot(IP));
                        break;
                    }

                    currentOffset += answerName.length + 10 + RDLENGTH;
                }
            }
            catch (Exception ex)
            {
                KLog.XDNS($"ParseReceiveDns {ex}");
            }
        }

    }
}
