namespace IPLib
{
    // 摘要:
    //     结合转输层所有操作的基类
    public interface ITransport
    {
        // 摘要:
        //     将转输层的数据输出
        //
        // 参数:
        //   buff:
        //     存储数据所在的位置
        //
        //   len:
        //     待写入数据的长度
        //
        //   start:
        //     从数组的什么位置开始
        void Send(byte[] buff, int len, int start);

        // 摘要:
        //     获取转输标头的端口号
        //
        // 返回结果:
        //     转输端口
        ushort Port { get; }

        // 摘要:
        //     获取转输层数据标头的长度
        //
        // 返回结果:
        //     长度
        int HeaderLength { get; }
    }
}
