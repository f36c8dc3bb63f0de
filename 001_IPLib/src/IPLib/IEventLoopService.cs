namespace IPLib
{
    /// <summary>
    /// 事件循环中服务的接口
    /// </summary>
    public interface IEventLoopService
    {
        /// <summary>
        /// 执行注册相关事务
        /// </summary>
        void Register();
        /// <summary>
        /// 释放资源
        /// </summary>
        void ReleaseSesources();
    }
}
