
/*
 * Wraps a packet for the game or movie tunnel. It picks the tunnel token from the packet's tunnel
 * type, copies the IP packet behind a 32-byte prefix in a new buffer, runs Algorithm.Pack.RENRELIX
 * on it with the packet's exit, and retags the data for the matching forward loop.
 */
using System;

using System.Net.Sockets;


namespace IPLib
{
    public class PackService : EventLoopServiceBase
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
                return EventLoopType.ChannelAllocate;
            }
        }

        protected override string Name
        {
            get
            {
                return "打包加密";
            }
        }

        public override bool DoWork(EventLoopData e)
        {
            LineTunnleToken ctrl = GlobalParameters.MovieLineTunnel;
            if (e.TunnelType == LineTunnelType.GAME)
            {
                ctrl = GlobalParameters.GameLineTunnel;
            }

            // The ushort cast wraps for packets over 65503 bytes; a 1400-byte packet gives a
            // 1432-byte buffer.
            ushort needEncryptLength = (ushort)(32 + e.IPPacketLength);
            byte[] buff = new byte[needEncryptLength];
            Array.Copy(e.Buff, e.IPStartingOffset, buff, 32, e.IPPacketLength);
            Algorithm.Pack.RENRELIX(buff, needEncryptLength, ctrl, RenrelixPackageType.Normal, true, e.Exit);

            // Offset 32 matches where the packet was copied, and replacing Buff drops the original
            // buffer from e.
            e.IPStartingOffset = 32;
            e.Buff = buff;
            // Type decides the next loop, so it must agree with the tunnel token chosen above.
            if (e.TunnelType == LineTunnelType.GAME)
            {
                e.Type = EventLoopType.GameForward;
            }
            else
            {
                e.Type = EventLoopType.MovieForward;
            }

            return false;
        }
    }
}
