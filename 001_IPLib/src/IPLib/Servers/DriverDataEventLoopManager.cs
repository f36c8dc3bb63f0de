/*
 * Provides one shared process-wide event loop manager for driver data, with a queue that holds up
 * to 10000 pending events.
 */
namespace IPLib
{
    public class DriverDataEventLoopManager : EventLoopManagerBase
    {
        private static DriverDataEventLoopManager _instance = null;
        private static readonly object _lockHelper = new object();
        public static DriverDataEventLoopManager Instance
        {
            get
            {
                // This is a double-checked lock, so concurrent first callers still get the same
                // lazily created instance.
                if (_instance == null)
                {
                    lock (_lockHelper)
                    {
                        if (_instance == null)
                        {
                            _instance = new DriverDataEventLoopManager();
                        }
                    }
                }

                return _instance;
            }
        }

        public DriverDataEventLoopManager() : base(10000)
        {

        }
    }
}
