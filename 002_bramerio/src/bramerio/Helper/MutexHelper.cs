/*
 * Wraps a named system mutex so a caller can test, through Lock, whether another holder of the
 * same name already exists, and release it later with UnLock.
 */
namespace bramerio
{
    public class MutexHelper
    {
        private string _Name { get; set; }
        private System.Threading.Mutex _Mutex { get; set; }

        public MutexHelper(string name)
        {
            _Name = name;
        }

        public bool Lock()
        {
            bool createdNew = false;
            try
            {
                // The mutex is requested as initially owned. createdNew stays false if the name
                // already exists or if construction throws, and in both cases the handle is
                // dropped.
                _Mutex = new System.Threading.Mutex(true, _Name, out createdNew);
            }
            catch
            {

            }
            if (!createdNew)
            {
                _Mutex?.Dispose();
                _Mutex = null;
            }
            return createdNew;
        }

        /// <summary>
        /// ReleaseMutex must run on the thread that called Lock; if it throws, the failure is
        /// ignored and the handle is kept.
        /// </summary>
        public void UnLock()
        {
            if (_Mutex != null)
            {
                try
                {
                    _Mutex.ReleaseMutex();
                    _Mutex = null;
                }
                catch
                {

                }
            }
        }
    }
}
