using System;

namespace IPLib
{
    /// <summary>
    /// 内核模块宏
    /// </summary>
    public class Macro
    {
        /// <summary>
        /// 驱动名字
        /// </summary>
        public static String DriverName = "elredor.sys";

        /// <summary>
        /// 服务名字
        /// </summary>
        public static String ServiceName = "elredor";

        /// <summary>
        /// 系统驱动文件路径
        /// </summary>
        public static String SystemDriverPath = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\drivers\\" + DriverName;

        /// <summary>
        /// 本地驱动文件路径
        /// </summary>
        public static String LocalDriverPath = Environment.CurrentDirectory + "\\" + DriverName;
    }
}
