using System;
using System.Net.Sockets;

namespace IPLib
{
    /// <summary>
    /// 获取扫描线程的状态
    /// </summary>
    public enum IntermediateSocketState
    {
        /// <summary>
        /// 正常运行
        /// </summary>
        Normal,

        /// <summary>
        /// 程序异常
        /// </summary>
        Exception
    }

    /// <summary>
    /// 规则组类型
    /// </summary>
    public enum RulesGroupType
    {
        /// <summary>
        /// 黑名单，不加速直连
        /// </summary>
        BLACK,
        DIRECT = BLACK,
        NOT_SPEED = BLACK,
        /// <summary>
        /// 游戏组，走游戏隧道
        /// </summary>
        GAME,
        /// <summary>
        /// 白名单，走视频隧道
        /// </summary>
        WHITE,
        /// <summary>
        /// 大流量组，走视频隧道
        /// </summary>
        BIG,
        /// <summary>
        /// 特殊IP组
        /// </summary>
        PERCULIARIP_ONLY_SERVER,
        /// <summary>
        /// 黑名单内IP
        /// </summary>
        BLACKLIST_ONLY_SERVER,
        /// <summary>
        /// 游戏域名组
        /// </summary>
        GAMEDOMAIN_ONLY_DOMAIN,
        /// <summary>
        /// 游戏IP
        /// </summary>
        GAMEIP_ONLY_IPADDRESS,
        /// <summary>
        /// 视频域名组
        /// </summary>
        VIDEODOMAIN_ONLY_DOMAIN,
        /// <summary>
        /// 视频IP
        /// </summary>
        VIDEOIP_ONLY_IPADDRESS
    }
    /// <summary>
    /// 隧道连接协议
    /// </summary>
    public enum LineTunnelType
    {
        /// <summary>
        /// 加速游戏隧道
        /// </summary>
        GAME,
        /// <summary>
        /// 加速视频隧道
        /// </summary>
        MOVIE
    }

    /// <summary>
    /// 数据包的两个类型
    /// 入口："包回来了么"
    /// 出口：替换原有的消息头，重定向到游戏或视频服务器上的机房入口的机房IP
    /// </summary>
    public enum EchoType
    {
        Entrance,
        Export,
    }

    /// <summary>
    /// 单线(倍线)类型
    /// </summary>
    public enum MultipleType
    {
        Haploid = 1,//单线
        Double,//倍线2倍线路
        Triple//倍线3倍线路
    }

    /// <summary>
    /// GOGO数据包类型
    /// </summary>
    public enum RenrelixPackageType
    {
        Echo,
        Normal,
        EchoB,
        GOGOX_REQUEST_ECHO = Echo,
        GOGOX_REQUEST_ECHO_TO_REMOTE = EchoB,
    }

    public enum DataTransmissionDirection
    {
        Send, Recv
    }

    /// <summary>
    /// 内核失败的原因
    /// </summary>
    public enum KernelExceptionType
    {
        /// <summary>
        /// 内核文件缺失
        /// </summary>
        KernelFileMissing,
        /// <summary>
        /// 内核文件正在使用
        /// </summary>
        KernelFileInuse,
        /// <summary>
        /// 权限不足
        /// </summary>
        UnauthorizedAccessException,
        /// <summary>
        /// OpenSCManager函数调用失败
        /// </summary>
        OpenSCManagerFail,
        /// <summary>
        /// CreateService函数调用失败
        /// </summary>
        CreateServiceFail,
        /// <summary>
        /// CreateFile函数调用失败
        /// </summary>
        CreateFileFail,
        /// <summary>
        /// StartService函数执行失败
        /// </summary>
        StartFail,
        /// <summary>
        /// 其他
        /// </summary>
        Other,
        /// <summary>
        /// Miretra未安装
        /// </summary>
        Miretra,
    }

    /// <summary>
    /// 事件循环的三种类型
    /// </summary>
    public enum EventLoopLevel
    {
        Height, Normal, Low
    }

    /// <summary>
    /// 事件循环的处理类型
    /// </summary>
    public enum EventLoopType
    {
        RawDataClassification,
        ConnectOrListen,
        Filter,
        IPConver,
        ChannelAllocate,
        GameForward,
        MovieForward,
        ReceiveFromServer,
        ServerHeartbeat,
        DnsUpdate,
        ReorganizePackets,
        WriteToDriver,
        End,
        ForwardEventLoopForGameLine = GameForward,
        ForwardEventLoopForMovieLine = MovieForward
    }

    /// <summary>
    /// 规则树的类型
    /// </summary>
    public enum RulesType
    {
        WHITE, BLACK, DNS
    }

    /// <summary>
    /// 嗅探的节奏
    /// </summary>
    public enum SNIFFER_TYPE
    {
        QUICK, SLOW
    }

    /// <summary>
    /// 隧道套接字类型
    /// </summary>
    public enum SockType
    {
        UDP, TCP
    }

    /// <summary>
    /// 隧道套接字的状态
    /// </summary>
    public enum SocketState
    {
        Creating,
        Connected,
        SendException,
        RecvException,
        OtherException,
        ReceTimeout,
        CreateException,
        ConnectException
    }
}
