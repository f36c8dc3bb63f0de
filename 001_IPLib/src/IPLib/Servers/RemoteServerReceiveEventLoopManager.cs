/*
 * Provides one shared process-wide event loop manager for data received from the remote server,
 * with a queue capped at 10000 events.
 */
namespace IPLib
{
    public class RemoteServerReceiveEventLoopManager : EventLoopManagerBase
    {
        private static RemoteServerReceiveEventLoopManager _instance = null;
        private static readonly object _lockHelper = new object();
        public static RemoteServerReceiveEventLoopManager Instance
        {
            get
            {
                // The double-checked lock makes concurrent first callers share one lazily created
                // instance. Each manager has its own queue and worker thread.
                if (_instance == null)
                {
                    lock (_lockHelper)
                    {
                        if (_instance == null)
                        {
                            _instance = new RemoteServerReceiveEventLoopManager();
                        }
                    }
                }

                return _instance;
            }
        }

        public RemoteServerReceiveEventLoopManager() : base(10000)
        {
        }
    }
}
