namespace IPLib
{
    /// <summary>
    /// 心跳数据
    /// </summary>
    public static class HEARTBEAT_DATA
    {
        /// <summary>
        /// 心跳内容
        /// </summary>
        public const string CONTENT = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
    }
}
