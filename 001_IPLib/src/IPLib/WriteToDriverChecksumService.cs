/*
 * Recomputes checksums on a packet bound for the driver, as a WriteToDriver service at Height
 * level. SENDPACKET buffers use one flag pair; everything else, including RECVPACKET buffers built
 * by ReorganizePacketsService, uses the other. The buffer is passed by ref, and DoWork always
 * returns false.
 */
using System;

namespace IPLib
{
    public class WriteToDriverChecksumService : EventLoopServiceBase
    {
        protected override EventLoopLevel Level
        {
            get
            {
                return EventLoopLevel.Height;
            }
        }

        protected override EventLoopType Type
        {
            get
            {
                return EventLoopType.WriteToDriver;
            }
        }

        protected override string Name
        {
            get
            {
                return "重新计算校验和";
            }
        }


        public override bool DoWork(EventLoopData e)
        {
            if (e.PacketType == CONSTANTS.DRIVER.DATA_TYPE.SENDPACKET)
            {
                IPv4.RAW_CHECK_SUM(ref e.Buff, (uint)e.Buff.Length, true, false);
            }
            else
            {
                IPv4.RAW_CHECK_SUM(ref e.Buff, (uint)e.Buff.Length, false, true);
            }
            return false;
        }
    }
}
