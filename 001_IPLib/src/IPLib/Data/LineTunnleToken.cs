using System;
using System.Net; 

namespace IPLib
{
    /// <summary>
    /// 出口令牌
    /// </summary> 
    public class LineTunnleToken
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        /// <returns></returns>
        public UInt32 Uid { get; set; } = 0;

        /// <summary>
        /// 限制FPS
        /// </summary>
        public UInt16 Limit { get; set; } = 0;

        /// <summary>
        /// TCP端口
        /// </summary>
        public UInt16 TCPPort { get; set; } = 7000;

        /// <summary>
        /// UDP端口
        /// </summary>
        public UInt16 UDPPort { get; set; } = 8000;

        /// <summary>
        /// 套接字类型
        /// </summary>
        public SockType SockType { get; set; }

        /// <summary>
        /// 出口入口
        /// </summary>
        public ServerAddress Entrance { get; set; }

        /// <summary>
        /// 出口中转
        /// </summary>
        public ServerAddress Transfer { get; set; }

        /// <summary>
        /// 导出中转
        /// </summary>
        public ServerAddress Exporter { get; set; }

        /// <summary>
        /// 倍速模式
        /// </summary>
        public MultipleType Multiple { get; set; } = MultipleType.Triple;

        /// <summary>
        /// 流量统计
        /// </summary>
        public TrafficStatistics TrafficStatistics { get; set; } = new TrafficStatistics();

        /// <summary>
        /// 线路通道类型
        /// </summary>
        public LineTunnelType Type { get; set; }

        /// <summary>
        /// 加速进程Pid
        /// </summary>
        public Int32 Pid { get; set; } = 0;

        /// <summary>
        /// 设备
        /// </summary>
        public byte Dev { get; set; } = 0;

        /// <summary>
        /// 链接数
        /// </summary>
        public Int32 ConnectCount { get; set; } = 0;
       
        /// <summary>
        /// 多倍IP丢包参数
        /// </summary>
        public MultipleLostRange MultipleLost { get; set; }
        
        /// <summary>
        /// 线路通道昵称ID
        /// </summary>
        /// <param name="type"></param>
        /// <param name="uid"></param>
        /// <param name="limit"></param>
        /// <param name="udpport"></param>
        /// <param name="entrance"></param>
        /// <param name="transfer"></param>
        /// <param name="exporter"></param>
        public LineTunnleToken(LineTunnelType type, UInt32 uid, UInt16 limit, UInt16 udpport, UInt16 tcpport, string entrance, string transfer, string exporter, Int32 pid,byte dev ,MultipleLostRange multipleLost)
        {
            this.Uid = uid;
            this.Limit = limit;
            this.UDPPort = udpport;
            this.TCPPort = tcpport;
            this.Entrance = new ServerAddress(entrance);
            this.Transfer = new ServerAddress(transfer);
            this.Exporter = new ServerAddress(exporter);
            this.Type = type;
            this.Pid = pid;
            this.Dev = dev;
            this.MultipleLost = multipleLost;
            this.Multiple = multipleLost.StartMultiple;
        }
    }

    public class ServerAddress
    {
        public String Dot { get; private set; }

        public UInt32 U32 { get; private set; }

        public ServerAddress(String value)
        {
            Dot = value;
            U32 = Algorithm.IPAddress.ToU32(value);
        }
    }
}
