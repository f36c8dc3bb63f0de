/*
 * Hands a finished packet buffer to the loaded driver with the SET_PACKET control code, logging
 * the raw bytes first. If the driver is not loaded, nothing is sent. A failed send is only logged,
 * with no retry, and every path returns false.
 */
using System;

namespace IPLib
{
    public class WriteToDriverService : EventLoopServiceBase
    {
        protected override EventLoopLevel Level
        {
            get
            {
                return EventLoopLevel.Low;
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
                return "写入驱动";
            }
        }

        public override bool DoWork(EventLoopData e)
        {
            if(!IPKernel.IsLoaded)
            {
                e.Log.Add("驱动未加载！");
                return false;
            }
            KLog.RawData(e.Buff);
            if(!IPKernel.Handle.Send(CONSTANTS.DRIVER.IOCTL_CODE.SET_PACKET, e.Buff, (uint)e.Buff.Length))
            {
                e.Log.Add("写入驱动失败！");
            }
            else
            {
                e.Log.Add("写入驱动成功！");
            }
            return false;
        }
    }
}
