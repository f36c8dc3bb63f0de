namespace bramerio
{
    /// <summary>
    /// 之后的写日志基本全是用这个类写入的
    /// </summary>
    public static class LOG
    {
        /// <summary>
        /// 这个只应该在客户端内部代码相关错误打印，并不会分享出来
        /// </summary>
        /// <param name="content">写的内容</param>
        public static void DEBUG(string content)
        {
            // The prefix marks the level. Push may drop the oldest queued entry when the cache is
            // full.
            LocalLog.Instance.Push("[DEBUG] " + content);
        }

        /// <summary>
        /// 这个是异常的时候打印输出，而且会方便客户做推送打印出来
        /// </summary>
        /// <param name="content">写的具体内容</param>
        public static void ERROR(string content)
        {
            LocalLog.Instance.Push("[ERROR] " + content);
        }
    }
}
