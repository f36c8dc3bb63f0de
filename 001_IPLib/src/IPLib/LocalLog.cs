/*
 * Background file logger. LocalLog.Instance creates the single instance and opens locallog.txt in
 * the current directory. From then on, each item passed to Push is written by the LogBase worker
 * thread, through DoWork, as one timestamped line.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Concurrent;
using System.IO;

namespace IPLib
{
    internal class LocalLog : LogBase
    {
        public StreamWriter _StreamWriter
        {
            get;
            set;
        }

        protected override void DoWork()
        {
            // Pop returns string.Empty when the queue is empty, and empty or whitespace-only items
            // are skipped without writing.
            string content = Pop().ToString();

            if (String.IsNullOrWhiteSpace(content))
            {
                return;
            }

            StringBuilder tempStringBuilder = new StringBuilder();

            tempStringBuilder.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss "));
            tempStringBuilder.Append(content + " ");

            string result = tempStringBuilder.ToString();
            _StreamWriter.WriteLine(result);
            // Flushing after every line keeps the file current if the process ends abruptly, at
            // the cost of one disk write per entry.
            _StreamWriter.Flush();
            tempStringBuilder.Clear();
            
        }

        private void Init()
        {
            // FileMode.Create truncates any existing log, so each process run starts a fresh file.
            FileStream fs = new FileStream(Environment.CurrentDirectory + "/locallog.txt", FileMode.Create, FileAccess.Write);
            _StreamWriter = new StreamWriter(fs, Encoding.Default);  
        }

        #region 单例

        private static LocalLog _instance = null;
        private static readonly object _lockHelper = new object();
        private LocalLog() { }
        public static LocalLog Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Double-checked locking: Init runs before _instance is assigned, so the
                    // instance is published with its writer already open.
                    lock (_lockHelper)
                    {
                        if (_instance == null)
                        {
                            var log = new LocalLog();
                            log.Init();
                            _instance = log;
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion
    }
}
