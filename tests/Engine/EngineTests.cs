using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IPLib;
using Xunit;

namespace bramerio.Tests.Engine
{
    /// <summary>
    /// The engine as IPKernel starts it, behind the driver: packets are pushed where the driver's read loop pushes
    /// them, and what reaches the driver's write path is taken there. Line servers are the stand-in of stubs/LineServer.
    /// </summary>
    [Collection("engine")]
    public class EngineTests : IDisposable
    {
        const string App = "10.0.0.2";
        const string DnsOfApp = "127.0.53.2";
        const string DnsOfLine = "127.0.53.1";

        readonly LineServer.LineServer line = new LineServer.LineServer("127.0.0.1", 0, 0);
        readonly UdpPeer echo = new UdpPeer("127.0.0.1", 0, query => query);
        readonly BlockingCollection<byte[]> toDriver = new BlockingCollection<byte[]>();
        readonly List<UdpPeer> dns = new List<UdpPeer>();

        static uint IP(string dot) => Algorithm.IPAddress.ToU32(dot);

        public EngineTests()
        {
            LineTunnleToken Token(LineTunnelType type) =>
                new LineTunnleToken(type, 77, 0, line.UdpPort, line.TcpPort, "127.0.0.1", "127.0.0.1", "127.0.0.1", 0, 0, new MultipleLostRange());

            var black = new RulesGroup(RulesGroupType.BLACK);
            var blackItem = new RulesGroupItem(RulesType.BLACK, "rule-1");
            blackItem.InsertHosts(new[] { "*" }, new[] { "127.0.0.66", "*.blocked.example" });
            black.InsertRulesItem(blackItem);
            var game = new RulesGroup(RulesGroupType.GAME);
            var gameItem = new RulesGroupItem(RulesType.WHITE, "rule-2");
            gameItem.InsertHosts(new[] { "*" }, new[] { "127.0.0.1", "*.game.example" });
            game.InsertRulesItem(gameItem);

            LocalDnsManager.BindAddress = "127.0.0.1";
            GlobalParameters.LOCAL_DNS = false;
            GlobalParameters.UPLOAD_DEBUG = false;
            IntermediateServiceHelper.Enable = false;
            GlobalParameters.Initialization(Token(LineTunnelType.MOVIE), Token(LineTunnelType.GAME),
                new RulesManager(new List<IRulesGroup> { black, game }, new[] { "game" }), new[] { DnsOfLine });

            WriteToDriverEventLoopManager.Instance.Register(EventLoopType.WriteToDriver, e =>
            {
                toDriver.Add((byte[])e.Buff.Clone());
                return false;
            }, EventLoopLevel.Normal, "driver");
            IPKernel.StartServices();
        }

        public void Dispose()
        {
            IPKernel.UnLoad();
            line.Stop();
            echo.Stop();
            dns.ForEach(peer => peer.Stop());
        }

        void FromDriver(byte[] buff) =>
            DriverDataEventLoopManager.Instance.Push(new EventLoopData(EventLoopType.RawDataClassification, buff, 0, buff.Length));

        void Connect(string process, string src, ushort srcPort, string dst, ushort dstPort, byte protocol = 17) =>
            FromDriver(Packets.Driver(768, IP(src), srcPort, IP(dst), dstPort, protocol, Encoding.ASCII.GetBytes(process)));

        byte[] NextToDriver()
        {
            Assert.True(toDriver.TryTake(out var buff, 5000), "nothing was written to the driver");
            return buff;
        }

        [Fact]
        public void AGamePacketGoesThroughTheGameLineAndItsAnswerComesBackToTheDriver()
        {
            GlobalParameters.UPLOAD_DEBUG = true;
            DebuguploadHelper.Clear();
            Connect("game", App, 5000, "127.0.0.1", echo.Port);
            FromDriver(Packets.UdpFromDriver(App, 5000, "127.0.0.1", echo.Port, Encoding.ASCII.GetBytes("ping")));

            var answer = NextToDriver();
            Assert.Equal(0x400u, Algorithm.Bytes.Read.U32(answer, 4, false));
            Assert.Equal(IP("127.0.0.1"), Algorithm.Bytes.Read.U32(answer, 52, true));
            Assert.Equal(IP(App), Algorithm.Bytes.Read.U32(answer, 56, true));
            Assert.Equal(echo.Port, Algorithm.Bytes.Read.U16(answer, 60, true));
            Assert.Equal(5000, Algorithm.Bytes.Read.U16(answer, 62, true));
            Assert.Equal("ping", Encoding.ASCII.GetString(answer, 68, answer.Length - 68));
            Assert.True(Packets.ChecksumsHold(answer, 40));
            Assert.Equal(1, line.Relayed);
            Assert.True(GlobalParameters.GameLineTunnel.TrafficStatistics.TotalSend > 0);
            Assert.True(GlobalParameters.GameLineTunnel.TrafficStatistics.TotalReceive > 0);
            var sent = DebuguploadHelper.RequestDictionary.Values.Single(item => item.Port == echo.Port);
            Assert.Equal("GAME", sent.Type);
            Assert.True(sent.IsProxy);
            Assert.Contains("game", sent.Tag);
            Assert.Single(DebuguploadHelper.ResponseDictionary);

            // a TCP connection from the last port gets a tunnel of its own, once the heartbeat's is up
            for (int i = 0; i < 500 && GlobalParameters.GameLineTunnel.ConnectCount == 0; i++) Thread.Sleep(10);
            int tunnels = GlobalParameters.GameLineTunnel.ConnectCount;
            Connect("game", App, 65535, "127.0.0.1", 443, 6);
            FromDriver(Packets.Driver(0x500, IP(App), 65535, IP("127.0.0.1"), 443, 6, Packets.IP(IP(App), IP("127.0.0.1"), 6,
                new byte[20] { 0xFF, 0xFF, 1, 0xBB, 0, 0, 0, 0, 0, 0, 0, 0, 0x50, 0x02, 0, 0, 0, 0, 0, 0 })));
            for (int i = 0; i < 500 && GlobalParameters.GameLineTunnel.ConnectCount == tunnels; i++) Thread.Sleep(10);
            Assert.Equal(tunnels + 1, GlobalParameters.GameLineTunnel.ConnectCount);
        }

        [Fact]
        public void PacketsTheRulesSendDirectAndThoseOfOtherProcessesGoBackToTheDriverUnforwarded()
        {
            Connect("game", App, 5001, "127.0.0.66", 9000);
            FromDriver(Packets.UdpFromDriver(App, 5001, "127.0.0.66", 9000, new byte[] { 1 }));
            var direct = NextToDriver();
            Assert.Equal(0x500u, Algorithm.Bytes.Read.U32(direct, 4, false));
            Assert.Equal(IP("127.0.0.66"), Algorithm.Bytes.Read.U32(direct, 56, true));

            FromDriver(Packets.UdpFromDriver(App, 5002, "127.0.0.1", echo.Port, new byte[] { 2 }));
            var other = NextToDriver();
            Assert.Equal(IP("127.0.0.1"), Algorithm.Bytes.Read.U32(other, 56, true));
            Assert.Equal(echo.Port, Algorithm.Bytes.Read.U16(other, 62, true));

            Thread.Sleep(300);
            Assert.Equal(0, line.Relayed);
            Assert.Equal(0, echo.Received);
        }

        [Fact]
        public void DnsQueriesGoThroughTheLineToItsDnsAndTheAnswersTeachTheRules()
        {
            dns.Add(new UdpPeer(DnsOfLine, 53, query => DnsAnswer(query, "127.0.0.77")));

            FromDriver(Packets.Driver(0x500, IP(App), 5353, IP(DnsOfApp), 53, 17,
                Packets.IP(IP(App), IP(DnsOfApp), 17, Packets.Udp(5353, 53, Packets.DnsQuery(0x1234, "www.game.example")))));

            var answer = NextToDriver();
            Assert.Equal(IP(DnsOfApp), Algorithm.Bytes.Read.U32(answer, 52, true));
            Assert.Equal(0x1234, Algorithm.Bytes.Read.U16(answer, 68, true));
            Assert.Equal(IP("127.0.0.77"), Algorithm.Bytes.Read.U32(answer, (uint)answer.Length - 4, true));
            Assert.True(Packets.ChecksumsHold(answer, 40));
            Assert.Equal(RulesGroupType.GAME, GlobalParameters.Rules.Query(new IPQuintetToken(IP(App), 6000, IP("127.0.0.77"), 443, 6)));

            var blocked = Packets.Driver(0x500, IP(App), 5354, IP(DnsOfApp), 53, 17,
                Packets.IP(IP(App), IP(DnsOfApp), 17, Packets.Udp(5354, 53, Packets.DnsQuery(0x1235, "www.blocked.example"))));
            FromDriver(blocked);
            Assert.Equal(IP(DnsOfApp), Algorithm.Bytes.Read.U32(NextToDriver(), 56, true));
        }

        [Fact]
        public void WithTheLocalDnsTheAppSeesTheLocalAnswerWhileItsTrafficGoesToTheLineAnswer()
        {
            GlobalParameters.LOCAL_DNS = true;
            dns.Add(new UdpPeer(DnsOfLine, 53, query => DnsAnswer(query, "127.0.0.77")));
            dns.Add(new UdpPeer(DnsOfApp, 53, query => DnsAnswer(query, "127.0.0.78")));
            var remote = new UdpPeer("127.0.0.77", 0, query => query);
            dns.Add(remote);
            byte[] Query(ushort id) => Packets.Driver(0x500, IP(App), id, IP(DnsOfApp), 53, 17,
                Packets.IP(IP(App), IP(DnsOfApp), 17, Packets.Udp(id, 53, Packets.DnsQuery(id, "www.game.example"))));

            FromDriver(Query(0x2001));
            NextToDriver();
            for (int i = 0; i < 50 && GlobalParameters.DnsManager.GetDomainLocalIP("www.game.example") == 0; i++)
            {
                Thread.Sleep(100);
            }
            FromDriver(Query(0x2002));
            var answer = NextToDriver();
            Assert.Equal(0x2002, Algorithm.Bytes.Read.U16(answer, 68, true));
            Assert.Equal(IP("127.0.0.78"), Algorithm.Bytes.Read.U32(answer, (uint)answer.Length - 4, true));

            Connect("game", App, 5100, "127.0.0.78", remote.Port);
            FromDriver(Packets.UdpFromDriver(App, 5100, "127.0.0.78", remote.Port, Encoding.ASCII.GetBytes("local")));
            var back = NextToDriver();
            Assert.Equal(IP("127.0.0.78"), Algorithm.Bytes.Read.U32(back, 52, true));
            Assert.Equal("local", Encoding.ASCII.GetString(back, 68, back.Length - 68));
            Assert.Equal(1, remote.Received);

            // an answer from a server that was not asked teaches nothing
            using (var stranger = new UdpClient())
            {
                var forged = DnsAnswer(Packets.DnsQuery(0x2003, "forged.game.example"), "127.0.0.99");
                stranger.Send(forged, forged.Length, "127.0.0.1", GlobalParameters.DnsManager.LocalDnsPort);
            }
            Thread.Sleep(300);
            Assert.Equal(0u, GlobalParameters.DnsManager.GetDomainLocalIP("forged.game.example"));
        }

        [Fact]
        public void InLegendModeTcpIsRelayedByTheLocalIntermediateService()
        {
            IPKernel.UnLoad();
            IntermediateServiceHelper.Enable = true;
            WriteToDriverEventLoopManager.Instance.Register(EventLoopType.WriteToDriver, e =>
            {
                toDriver.Add((byte[])e.Buff.Clone());
                return false;
            }, EventLoopLevel.Normal, "driver");
            IPKernel.StartServices();

            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            ushort serverPort = (ushort)((IPEndPoint)server.LocalEndpoint).Port;
            var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            ushort clientPort = (ushort)((IPEndPoint)client.LocalEndPoint).Port;
            var syn = new byte[20] { (byte)(clientPort >> 8), (byte)clientPort, (byte)(serverPort >> 8), (byte)serverPort, 0, 0, 0, 0, 0, 0, 0, 0, 0x50, 0x02, 0, 0, 0, 0, 0, 0 };

            Connect("game", App, clientPort, "127.0.0.1", serverPort, 6);
            FromDriver(Packets.Driver(0x500, IP(App), clientPort, IP("127.0.0.1"), serverPort, 6, Packets.IP(IP(App), IP("127.0.0.1"), 6, syn)));
            var redirected = NextToDriver();
            Assert.Equal(IP("127.0.0.1"), Algorithm.Bytes.Read.U32(redirected, 56, true));
            Assert.Equal(IntermediateServiceHelper.ListenPort, Algorithm.Bytes.Read.U16(redirected, 62, true));

            client.Connect(IPAddress.Loopback, IntermediateServiceHelper.ListenPort);
            using (var accepted = server.AcceptSocket())
            {
                var relay = (IPEndPoint)accepted.RemoteEndPoint;
                Assert.Equal(RulesGroupType.GAME, IntermediateServiceHelper.GetProxyIntermediateIPEndPort((ushort)relay.Port, IP("127.0.0.1"), serverPort).Type);
                client.Send(Encoding.ASCII.GetBytes("legend"));
                var buff = new byte[6];
                Assert.Equal(6, accepted.Receive(buff));
                Assert.Equal("legend", Encoding.ASCII.GetString(buff));
            }

            FromDriver(Packets.Driver(0x500, IP("127.0.0.1"), IntermediateServiceHelper.ListenPort, IP("127.0.0.1"), clientPort, 6,
                Packets.IP(IP("127.0.0.1"), IP("127.0.0.1"), 6, new byte[20] { (byte)(IntermediateServiceHelper.ListenPort >> 8), (byte)IntermediateServiceHelper.ListenPort, (byte)(clientPort >> 8), (byte)clientPort, 0, 0, 0, 0, 0, 0, 0, 0, 0x50, 0x12, 0, 0, 0, 0, 0, 0 })));
            var toApp = NextToDriver();
            Assert.Equal(0x400u, Algorithm.Bytes.Read.U32(toApp, 4, false));
            Assert.Equal(IP("127.0.0.1"), Algorithm.Bytes.Read.U32(toApp, 52, true));
            Assert.Equal(IP(App), Algorithm.Bytes.Read.U32(toApp, 56, true));
            Assert.Equal(serverPort, Algorithm.Bytes.Read.U16(toApp, 60, true));
            Assert.True(Packets.ChecksumsHold(toApp, 40));
            client.Close();
            server.Stop();
        }

        [Fact]
        public void TheLineAnswersTheHeartbeatsAndUnLoadLeavesNothingRunning()
        {
            for (int i = 0; i < 100 && (GlobalParameters.GameUDPEntranceDelayInfomation.Lost == 100 || GlobalParameters.MovieTCPEntranceDelayInfomation.Lost == 100); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(GlobalParameters.GameUDPEntranceDelayInfomation.Lost < 100);
            Assert.True(GlobalParameters.MovieTCPEntranceDelayInfomation.Lost < 100);

            IPKernel.UnLoad();
            Thread.Sleep(1500);
            int received = line.Received;
            Thread.Sleep(1500);
            Assert.Equal(received, line.Received);
        }

        [Fact]
        public void TheDelayProbeMeasuresTheLine()
        {
            var sniffer = new Sniffer(SNIFFER_TYPE.QUICK);
            // started before its lines are pushed, as a page with no lines yet starts it
            sniffer.Start();
            Thread.Sleep(300);
            sniffer.Push(new SnifferUserToken("127.0.0.1", line.UdpPort, 77), ProtocolType.Udp);
            sniffer.Push(new SnifferUserToken("127.0.0.1", line.TcpPort, 77), ProtocolType.Tcp);
            Thread.Sleep(2500);
            sniffer.Stop();

            foreach (var port in new[] { line.UdpPort, line.TcpPort })
            {
                var info = sniffer.GetDelayInformation("127.0.0.1", port);
                Assert.True(info.SendPacketCount > 0);
                Assert.True(info.Lost < 100);
                Assert.True(info.Delay < 1000);
            }
            Assert.Equal(100, sniffer.GetDelayInformation("127.0.0.2", 1).Lost);
        }

        static byte[] DnsAnswer(byte[] query, string address)
        {
            var answer = query.Concat(new byte[] { 0xC0, 12, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4 })
                .Concat(IPAddress.Parse(address).GetAddressBytes()).ToArray();
            answer[2] = 0x81;
            answer[3] = 0x80;
            answer[7] = 1;
            return answer;
        }

        /// <summary>A UDP peer on this machine that answers each datagram it is sent.</summary>
        class UdpPeer
        {
            readonly UdpClient socket;
            public int Received;
            public ushort Port => (ushort)((IPEndPoint)socket.Client.LocalEndPoint).Port;

            public UdpPeer(string address, int port, Func<byte[], byte[]> answer)
            {
                socket = new UdpClient(new IPEndPoint(IPAddress.Parse(address), port));
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            IPEndPoint from = null;
                            var query = socket.Receive(ref from);
                            Interlocked.Increment(ref Received);
                            var reply = answer(query);
                            socket.Send(reply, reply.Length, from);
                        }
                    }
                    catch { }
                }) { IsBackground = true }.Start();
            }

            public void Stop() => socket.Close();
        }
    }
}
