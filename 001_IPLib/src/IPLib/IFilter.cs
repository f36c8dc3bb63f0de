namespace IPLib
{
    // 摘要:
    //     过滤器接口，当服务器启动过过滤器的时候，该方法完成对某个端口数据流读写（只读还是只写由其他属性决定）
    //     设计过滤器系统的原因：为了方便安装和卸载。将程序升级的影响降到最低而已。
    public interface IFilter
    {
        // 摘要:
        //     数据包的过滤
        //
        // 参数:
        //   buffer:
        //     数据包存放数组
        //
        //   len:
        //     待读取数据包的长度
        //
        //   handled:
        //     用于指示调换的是否成功
        void PackageFilter(ref byte[] buff, ref uint len, ref bool handled);

        // 摘要:
        //     过滤器的包的端口
        ushort Port { get; }
    }
}
