using System;
using System.IO;
using System.Text;
using System.Collections.Concurrent;
using System.Windows.Automation;
using IPLib;

namespace bramerio
{
    /// <summary>
    /// 日志类
    /// </summary>
    class LocalLog : LogBase
    {
        public StreamWriter _StreamWriter { get; set; }

        private static LocalLog _instance;
        private static readonly object _lockHelper = new object();

        protected override void DoWork()
        {
            string sLog = Pop().ToString();
            if (string.IsNullOrWhiteSpace(sLog))
            {
                return;
            }

            StringBuilder logBuilder = new StringBuilder();
            logBuilder.Append(DateTime.Now.ToString(@"yyyyMMdd HH:mm:ss  "));
            logBuilder.Append(sLog);

            //日志加密
            var encrypt = RSAService.RSAEncrypt(logBuilder.ToString());
            _StreamWriter.WriteLine(encrypt);

            _StreamWriter.Flush();
            logBuilder.Clear();
        }

        private void Init()
        {
            FileStream fileStream = new FileStream(Environment.CurrentDirectory + @"\" + LogSetting.Filename, FileMode.Create, FileAccess.Write);
            _StreamWriter = new StreamWriter(fileStream, Encoding.Default);
        }

        private LocalLog()
        {

        }

        /// <summary>
        /// 单例
        /// </summary>
        public static LocalLog Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockHelper)
                    {
                        if (_instance == null)
                        {
                            _instance = new LocalLog();
                            _instance.Init();
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
