namespace IPLib
{
    // 摘要:
    //     接收回调函数，使用异步数据收发的时候，回调函数需要实现该委托方法
    //
    // 参数:
    //   e:
    //     事件循环数据
    //
    // 返回结果:
    //     true直接添加到栈里面    false使用其他命令操作
    public delegate bool EventLoopMothedDelegate(EventLoopData e);
}
