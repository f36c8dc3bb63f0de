
/*
 * Base for event-loop stages: each subclass supplies a level, a loop type, a name and a DoWork
 * handler, and Register hands that handler to the manager singleton that owns its loop type.
 * ReleaseSesources is an optional hook that does nothing unless a subclass overrides it.
 */
using System;


namespace IPLib
{
    public abstract class EventLoopServiceBase : IEventLoopService
    {
        protected abstract EventLoopLevel Level { get; }

        protected abstract EventLoopType Type { get; }

        protected abstract string Name { get; }

        public abstract bool DoWork(EventLoopData data);

        public virtual void ReleaseSesources()
        {
        }

        /// <summary>
        /// Four groups of loop types map to four managers. A type outside these lists falls through
        /// every branch, so its DoWork is never attached to any loop.
        /// </summary>
        public void Register()
        {
            if (Type == EventLoopType.RawDataClassification
                || Type == EventLoopType.ConnectOrListen
                || Type == EventLoopType.Filter
                || Type == EventLoopType.IPConver)
            {
                DriverDataEventLoopManager.Instance.Register(Type, DoWork, Level, Name);
            }
            else if (Type == EventLoopType.ChannelAllocate
                || Type == EventLoopType.GameForward
                || Type == EventLoopType.MovieForward)
            {

                ForwardEventLoopManager.Instance.Register(Type, DoWork, Level, Name);
            }
            else if (Type == EventLoopType.ReceiveFromServer
                || Type == EventLoopType.ServerHeartbeat
                || Type == EventLoopType.DnsUpdate
                || Type == EventLoopType.ReorganizePackets)
            {
                RemoteServerReceiveEventLoopManager.Instance.Register(Type, DoWork, Level, Name);
            }
            else if (Type == EventLoopType.WriteToDriver)
            {
                WriteToDriverEventLoopManager.Instance.Register(Type, DoWork, Level, Name);
            }
        }
    }
}
