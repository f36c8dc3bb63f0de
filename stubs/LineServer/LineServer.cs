// Stand-in for the accelerator's line server, the entrance that a LineTunnleToken points at. The real line
// servers can't be had; this one is written from the engine's own tunnel code (Algorithm.Pack.RENRELIX,
// Algorithm.EncryptionAndDecryption, ReceiveFromServerService, TCPSocketAsync, ServerHeartbeat, Sniffer) and
// uses the engine's Algorithm for the format. It takes tunnel packets on a UDP port and on a TCP port (a stream
// of packets, each led by its 32-byte header), sends echo, heartbeat and probe packets straight back, and relays
// the UDP datagram inside every other packet to its destination, wrapping the destination's answer the same way.
// TCP segments and IP fragments inside the tunnel are not relayed.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IPLib;

namespace LineServer
{
    public class LineServer
    {
        private readonly UdpClient Udp;
        private readonly TcpListener Tcp;
        private readonly ConcurrentDictionary<string, UdpClient> Sessions = new ConcurrentDictionary<string, UdpClient>();
        private volatile bool IsStart;

        /// <summary>Tunnel packets taken in.</summary>
        public int Received;

        /// <summary>Datagrams relayed to their destination.</summary>
        public int Relayed;

        public ushort UdpPort { get; }
        public ushort TcpPort { get; }

        public LineServer(string address, ushort udpPort, ushort tcpPort)
        {
            Udp = new UdpClient(new IPEndPoint(IPAddress.Parse(address), udpPort));
            Tcp = new TcpListener(IPAddress.Parse(address), tcpPort);
            Tcp.Start();
            UdpPort = (ushort)((IPEndPoint)Udp.Client.LocalEndPoint).Port;
            TcpPort = (ushort)((IPEndPoint)Tcp.LocalEndpoint).Port;
            IsStart = true;
            new Thread(UdpLoop) { IsBackground = true }.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            IsStart = false;
            try { Udp.Close(); } catch { }
            try { Tcp.Stop(); } catch { }
            foreach (var session in Sessions.Values)
            {
                try { session.Close(); } catch { }
            }
        }

        private void UdpLoop()
        {
            while (IsStart)
            {
                try
                {
                    IPEndPoint client = null;
                    byte[] packet = Udp.Receive(ref client);
                    Handle(packet, "udp " + client, answer => Udp.Send(answer, answer.Length, client));
                }
                catch
                {
                }
            }
        }

        private void AcceptLoop()
        {
            while (IsStart)
            {
                try
                {
                    TcpClient client = Tcp.AcceptTcpClient();
                    new Thread(() => TcpLoop(client)) { IsBackground = true }.Start();
                }
                catch
                {
                }
            }
        }

        private void TcpLoop(TcpClient client)
        {
            var stream = client.GetStream();
            Action<byte[]> reply = answer =>
            {
                lock (stream)
                {
                    stream.Write(answer, 0, answer.Length);
                }
            };
            try
            {
                byte[] header = new byte[32];
                while (IsStart && Read(stream, header, 0, 32))
                {
                    byte[] plain = (byte[])header.Clone();
                    Algorithm.EncryptionAndDecryption.DecryptionHeader(plain, 0);
                    ushort length = Algorithm.Bytes.Read.U16(plain, 0, true);
                    if (length < 32)
                    {
                        break;
                    }
                    byte[] packet = new byte[length];
                    Array.Copy(header, packet, 32);
                    if (!Read(stream, packet, 32, length - 32))
                    {
                        break;
                    }
                    Handle(packet, "tcp " + client.Client.RemoteEndPoint, reply);
                }
            }
            catch
            {
            }
            client.Close();
        }

        private static bool Read(NetworkStream stream, byte[] buff, int offset, int count)
        {
            while (count > 0)
            {
                int read = stream.Read(buff, offset, count);
                if (read <= 0)
                {
                    return false;
                }
                offset += read;
                count -= read;
            }
            return true;
        }

        /// <summary>
        /// One tunnel packet: 32-byte header (length, flags, ...), then an IP packet.
        /// </summary>
        private void Handle(byte[] packet, string client, Action<byte[]> reply)
        {
            Interlocked.Increment(ref Received);
            byte[] plain = (byte[])packet.Clone();
            Algorithm.EncryptionAndDecryption.Decryption(plain, 0, (uint)plain.Length);
            if (plain.Length < 32 || Algorithm.Bytes.Read.U16(plain, 0, true) != plain.Length)
            {
                return;
            }

            // echo and heartbeat (flag 0x80), delay probe (type 0x03): back as they came
            byte flags = plain[2];
            if ((flags & 0x80) != 0 || flags == CONSTANTS.RENRELIX.DATA_TYPE.ECHO)
            {
                reply(packet);
                return;
            }

            if (plain.Length < 32 + 28 || plain[32 + 9] != CONSTANTS.PROTOCOL.UDP
                || (Algorithm.Bytes.Read.U16(plain, 32 + 6, true) & 0x3FFF) != 0)
            {
                return;
            }

            uint srcIP = Algorithm.Bytes.Read.U32(plain, 32 + 12, true);
            uint dstIP = Algorithm.Bytes.Read.U32(plain, 32 + 16, true);
            ushort srcPort = Algorithm.Bytes.Read.U16(plain, 32 + 20, true);
            ushort dstPort = Algorithm.Bytes.Read.U16(plain, 32 + 22, true);
            int ipLength = Algorithm.Bytes.Read.U16(plain, 32 + 2, true);
            byte[] payload = new byte[ipLength - 28];
            Array.Copy(plain, 32 + 28, payload, 0, payload.Length);

            string key = $"{client} {srcIP}:{srcPort} {dstIP}:{dstPort}";
            UdpClient session = Sessions.GetOrAdd(key, _ =>
            {
                var socket = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                new Thread(() => SessionLoop(socket, srcIP, srcPort, reply)) { IsBackground = true }.Start();
                return socket;
            });
            session.Send(payload, payload.Length, Algorithm.IPAddress.ToDot(dstIP), dstPort);
            Interlocked.Increment(ref Relayed);
        }

        /// <summary>
        /// Answers of one destination, wrapped as IP/UDP packets back to the source inside the tunnel.
        /// </summary>
        private void SessionLoop(UdpClient socket, uint srcIP, ushort srcPort, Action<byte[]> reply)
        {
            while (IsStart)
            {
                try
                {
                    IPEndPoint from = null;
                    byte[] answer = socket.Receive(ref from);
                    int length = 32 + 28 + answer.Length;
                    byte[] buff = new byte[length];
                    Algorithm.Bytes.Write.U16(buff, 0, (ushort)length);
                    buff[32] = 0x45;
                    Algorithm.Bytes.Write.U16(buff, 32 + 2, (ushort)(length - 32));
                    buff[32 + 8] = 64;
                    buff[32 + 9] = (byte)CONSTANTS.PROTOCOL.UDP;
                    Algorithm.Bytes.Write.U32(buff, 32 + 12, Algorithm.IPAddress.ToU32(from.Address.ToString()), true);
                    Algorithm.Bytes.Write.U32(buff, 32 + 16, srcIP, true);
                    Algorithm.Bytes.Write.U16(buff, 32 + 20, (ushort)from.Port);
                    Algorithm.Bytes.Write.U16(buff, 32 + 22, srcPort);
                    Algorithm.Bytes.Write.U16(buff, 32 + 24, (ushort)(8 + answer.Length));
                    Array.Copy(answer, 0, buff, 32 + 28, answer.Length);
                    Algorithm.EncryptionAndDecryption.Encryption(buff, 0, (uint)length);
                    reply(buff);
                }
                catch
                {
                    if (!IsStart)
                    {
                        return;
                    }
                }
            }
        }

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            ushort udpPort = args.Length > 1 ? ushort.Parse(args[1]) : (ushort)8000;
            ushort tcpPort = args.Length > 2 ? ushort.Parse(args[2]) : (ushort)7000;
            var server = new LineServer(address, udpPort, tcpPort);
            Console.WriteLine($"line server stand-in on {address}, udp {server.UdpPort}, tcp {server.TcpPort}; Enter stops it");
            Console.ReadLine();
            server.Stop();
        }
    }
}
