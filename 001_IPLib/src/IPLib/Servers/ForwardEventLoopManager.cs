/*
 * Provides one shared process-wide event loop manager for forwarding, with a queue that holds up
 * to 10000 pending events.
 */
using System.Runtime.ExceptionServices;

namespace IPLib
{
    public class ForwardEventLoopManager : EventLoopManagerBase
    {
        private static ForwardEventLoopManager _instance = null;
        private static readonly object _lockHelper = new object();
        public static ForwardEventLoopManager Instance
        {
            get
            {
                // The double-checked lock makes concurrent first callers share one instance, but
                // the public constructor still allows separate managers.
                if (_instance == null)
                {
                    lock (_lockHelper)
                    {
                        if (_instance == null)
                        {
                            _instance = new ForwardEventLoopManager();
                        }
                    }
                }

                return _instance;
            }
        }

        public ForwardEventLoopManager() : base(10000)
        {

        }

    }
}
