using System;
using System.Linq;
using System.Threading.Tasks;
using IPLib;
using Xunit;

namespace bramerio.Tests.Engine
{
    public class PacketTests
    {
        static uint IP(string dot) => Algorithm.IPAddress.ToU32(dot);

        static LineTunnleToken Token(MultipleType multiple = MultipleType.Haploid) =>
            new LineTunnleToken(LineTunnelType.GAME, 77, 60, 8000, 7000, "127.0.0.1", "10.0.0.5", "10.0.0.6", 0, 2, new MultipleLostRange { StartMultiple = multiple });

        [Fact]
        public void TunnelHeaderIsPackedEncryptedAndReadBack()
        {
            var body = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
            var buff = new byte[32 + body.Length];
            Array.Copy(body, 0, buff, 32, body.Length);

            Algorithm.Pack.RENRELIX(buff, (ushort)buff.Length, Token(MultipleType.Double), RenrelixPackageType.Normal, true, IP("10.0.0.9"));
            Assert.NotEqual(body, buff.Skip(32).ToArray());

            Algorithm.EncryptionAndDecryption.Decryption(buff, 0, (uint)buff.Length);
            Assert.Equal(buff.Length, Algorithm.Bytes.Read.U16(buff, 0, true));
            Assert.Equal(0x10, buff[2]);
            Assert.Equal(60, Algorithm.Bytes.Read.U16(buff, 4, true));
            Assert.Equal(2, buff[6]);
            Assert.Equal(77u, Algorithm.Bytes.Read.U32(buff, 8, true));
            Assert.Equal(IP("127.0.0.1"), Algorithm.Bytes.Read.U32(buff, 12, true));
            Assert.Equal(IP("10.0.0.5"), Algorithm.Bytes.Read.U32(buff, 16, true));
            Assert.Equal(IP("10.0.0.9"), Algorithm.Bytes.Read.U32(buff, 20, true));
            Assert.Equal(body, buff.Skip(32).ToArray());
        }

        [Fact]
        public void EchoGoesToTheEntranceAndMultipleCopiesAreMarked()
        {
            var echo = new byte[40];
            Algorithm.Pack.RENRELIX(echo, 40, Token(MultipleType.Triple), RenrelixPackageType.GOGOX_REQUEST_ECHO, true);
            var copy = Algorithm.Pack.Multiple(echo, MultipleType.Triple);

            Algorithm.EncryptionAndDecryption.Decryption(echo, 0, 40);
            Assert.Equal(0x80, echo[2]);
            Assert.Equal(0u, Algorithm.Bytes.Read.U32(echo, 16, true));
            Assert.Equal(IP("127.0.0.1"), Algorithm.Bytes.Read.U32(echo, 20, true));

            Algorithm.EncryptionAndDecryption.Decryption(copy, 0, 40);
            Assert.Equal(0x80 | 0x20, copy[2]);
            Assert.Equal(echo.Skip(4).ToArray(), copy.Skip(4).ToArray());
        }

        [Fact]
        public void ChecksumsAreWrittenBeforeThePacketGoesToTheDriver()
        {
            var udp = Packets.UdpFromDriver("10.0.0.2", 5000, "10.0.0.3", 53, new byte[] { 1, 2, 3, 4, 5 });
            IPv4.RAW_CHECK_SUM(ref udp, (uint)udp.Length, true, false);
            Assert.True(Packets.ChecksumsHold(udp, 40));

            var syn = new byte[24];
            Algorithm.Bytes.Write.U16(syn, 0, 5000);
            Algorithm.Bytes.Write.U16(syn, 2, 443);
            syn[12] = 0x60;
            syn[13] = 0x02;
            syn[20] = 2;
            syn[21] = 4;
            Algorithm.Bytes.Write.U16(syn, 22, 1460);
            var tcp = Packets.Driver(0x400, IP("10.0.0.3"), 443, IP("10.0.0.2"), 5000, 6, Packets.IP(IP("10.0.0.3"), IP("10.0.0.2"), 6, syn));
            IPv4.RAW_CHECK_SUM(ref tcp, (uint)tcp.Length, false, true);
            Assert.Equal(1280, Algorithm.Bytes.Read.U16(tcp, 40 + 20 + 22, true));
            Assert.True(Packets.ChecksumsHold(tcp, 40));

            // the first fragment of a datagram holds only part of what its checksum covers: it goes out with none
            var fragment = Packets.UdpFromDriver("10.0.0.2", 5000, "10.0.0.3", 9000, new byte[16]);
            fragment[46] = 0x20;
            IPv4.RAW_CHECK_SUM(ref fragment, (uint)fragment.Length, true, false);
            Assert.Equal(0, Algorithm.Bytes.Read.U16(fragment, 66, true));
        }

        [Fact]
        public void DriverDataIsClassifiedByItsType()
        {
            var service = new RawDataClassificationService();
            EventLoopData Classify(byte[] buff)
            {
                var e = new EventLoopData(EventLoopType.RawDataClassification, buff, 0, buff.Length);
                service.DoWork(e);
                return e;
            }

            var packet = Packets.UdpFromDriver("10.0.0.2", 5000, "10.0.0.3", 9000, new byte[8]);
            Assert.Equal(EventLoopType.Filter, Classify(packet).Type);
            Assert.Equal(5000, Classify(packet).IPQuintet.SrcPort);

            var broken = (byte[])packet.Clone();
            broken[40] = 0x46;
            Assert.Equal(EventLoopType.End, Classify(broken).Type);

            var connect = Packets.Driver(768, IP("10.0.0.2"), 5000, IP("10.0.0.3"), 9000, 17, System.Text.Encoding.ASCII.GetBytes("game"));
            Assert.Equal(EventLoopType.ConnectOrListen, Classify(connect).Type);

            Assert.Equal(EventLoopType.End, Classify(Packets.Driver(0x999, 0, 0, 0, 0, 17, new byte[4])).Type);
            Assert.Equal(EventLoopType.End, Classify(packet.Take(packet.Length - 1).ToArray()).Type);
        }

        [Fact]
        public async Task DnsNamesAreReadThroughCompressionPointers()
        {
            var query = Packets.DnsQuery(1, "www.game.example");
            var answer = query.Concat(new byte[] { 0xC0, 12, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 1, 2, 3, 4 }).ToArray();

            var name = DNSHelper.ReadDNSName(answer, (uint)answer.Length, 12, 0);
            Assert.Equal("www.game.example", name.Name);
            Assert.Equal(18u, name.length);

            var pointed = DNSHelper.ReadDNSName(answer, (uint)answer.Length, (uint)query.Length, 0);
            Assert.Equal("www.game.example", pointed.Name);
            Assert.Equal(2u, pointed.length);

            // a pointer back to the start of its own name ends the name
            var loop = query.Take(12).Concat(new byte[] { 1, (byte)'a', 0xC0, 12 }).ToArray();
            var looped = Task.Run(() => DNSHelper.ReadDNSName(loop, (uint)loop.Length, 12, 0));
            Assert.Same(looped, await Task.WhenAny(looped, Task.Delay(5000)));
            Assert.Equal("a", (await looped).Name);
        }
    }
}
