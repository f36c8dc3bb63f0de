using System;
using System.IO;

namespace bramerio
{
    public static class Global
    {
        /// <summary>
        /// 归属地检测程序
        /// </summary>
        public static string LogiPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logi.exe");
    }
}
