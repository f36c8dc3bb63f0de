/*
 * Provides one shared process-wide event loop manager for data written to the driver, with a queue
 * capped at 10000 events.
 */
namespace IPLib
{
    public class WriteToDriverEventLoopManager : EventLoopManagerBase
    {
        private static WriteToDriverEventLoopManager _instance = null;
        private static readonly object _lockHelper = new object();
        public static WriteToDriverEventLoopManager Instance
        {
            get
            {
                // The double-checked lock makes concurrent first callers share one instance, while
                // the public constructor still permits extra managers.
                if (_instance == null)
                {
                    lock (_lockHelper)
                    {
                        if (_instance == null)
                        {
                            _instance = new WriteToDriverEventLoopManager();
                        }
                    }
                }

                return _instance;
            }
        }

        public WriteToDriverEventLoopManager() : base(10000)
        {

        }
    }
}
