namespace bramerio
{
    /// <summary>
    /// 日志设置类
    /// </summary>
    public static class LogSetting
    {
        /// <summary>
        /// 日志档名
        /// </summary>
        public static string Filename { get; set; } = "log.txt";

        /// <summary>
        /// 最大缓存条数
        /// </summary>
        public static int MaxCacheCount { get; set; } = 10000;
    }
}
