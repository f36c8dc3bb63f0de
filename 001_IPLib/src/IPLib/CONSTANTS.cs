using System;
using System.Net.Sockets;

namespace IPLib
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class CONSTANTS
    {
        /// <summary>
        /// 最大传输单元(字节)
        /// 字节相关描述:  1B(Byte)=8 b(bit)  8bit=8位=1字节=1B  1024B=1KB 1024KB=1MB 1024MB=1GB
        /// MTU网络协议中能通过的数据包的最大尺寸，每种网络技术(Ethernet, PPP...)都有规定
        /// IP包长度取决于MTU（最大传输单元）大小。对于以太网，MTU 为 1500 字节。
        /// 减掉IP头部20字节，TCP 头部20字节，试着用 1480 字节而不是 536 字节过墙会怎么样？
        /// 答：TCP将IP数据包从33试探至1500，以避免IP层的分段；UDP 将 IP 数据包从 33 试探至最大1500 以避免 IP 层的分段。
        /// </summary>
        public const uint MTU = 1480;

        /// <summary>
        /// DNS相关
        /// </summary>
        public static class DNS
        {
            /// <summary>
            /// 报文类型
            /// </summary>
            public static class TYPE
            {
                /// <summary>
                /// 普通的地址报文
                /// </summary>
                public const ushort A = 1;

                /// <summary>
                /// 别名为包的DNS报文 
                /// </summary>
                public const ushort CANME = 5;
            }
        }

        /// <summary>
        /// 驱动程序相关
        /// </summary>
        public static class DRIVER
        {
            /// <summary>
            /// 驱动数据类型
            /// </summary>
            public static class DATA_TYPE
            {
                /// <summary>
                /// 连接数据
                /// </summary>
                public const uint CONNECT = 0x00000300;

                /// <summary>
                /// 监听数据
                /// </summary>
                public const uint LISTEN = 0x00000310;

                /// <summary>
                /// 接收的原始数据
                /// </summary>
                public const uint RECVPACKET = 0x00000400;
                /// <summary>
                /// 发送的原始数据
                /// </summary>
                public const uint SENDPACKET = 0x00000500;
                /// <summary>
                /// 回音
                /// </summary>
                public const uint ECHO = 0x00000777;
            }

            /// <summary>
            /// HANDLE执行驱动InputOutData的操作命令
            /// </summary>
            public static class IOCTL_CODE
            {
                /// <summary>
                /// 设备类型
                /// </summary>
                private const uint FILE_DEVICE_PHYSICAL_NETCARD = 23;

                /// <summary>
                /// 控制类型
                /// </summary>
                private const uint METHOD_BUFFERED = 0;
                /// <summary>
                /// CTL_CODE packs (device &lt;&lt; 16) | (access &lt;&lt; 14) | (function &lt;&lt;
                /// 2) | method. For example, SET_START = (23 &lt;&lt; 16) + (0x101 &lt;&lt; 2) + 0
                /// = 1507328 + 1028 = 1508356, and GET_PACKET = 1507328 + 1036 + 2 = 1508366.
                /// </summary>
                private const uint METHOD_IN_DIRECT = 1;
                /// <summary>
                /// This method value sits in the low two bits. SET_UDP_PORT 1508374 = 1507328 +
                /// (0x105 &lt;&lt; 2) + 2, so it also uses this method.
                /// </summary>
                private const uint METHOD_OUT_DIRECT = 2;

                /// <summary>
                /// 用于控制读写权限来者是谁(FILE_ANY_ACCESS只要拿到了操作句柄就可以任意读写数据) 
                /// </summary>
                private const uint FILE_ANY_ACCESS = 0;

                /// <summary>
                /// 设置状态为开始状态
                /// 函数码的形式为:(CTL_CODE(FILE_DEVICE_PHYSICAL_NETCARD, 0x101, METHOD_BUFFERED, FILE_ANY_ACCESS))
                /// </summary>
                public const uint SET_START = 1508356;

                /// <summary>
                /// 设置状态为停止状态
                /// 函数码的形式为:(CTL_CODE(FILE_DEVICE_PHYSICAL_NETCARD, 0x102, METHOD_BUFFERED, FILE_ANY_ACCESS))
                /// </summary>
                public const uint SET_STOP = 1508360;

                /// <summary>
                /// 从驱动程序获取一个数据包
                /// 函数码的形式为:(CTL_CODE(FILE_DEVICE_PHYSICAL_NETCARD, 0x103, METHOD_OUT_DIRECT, FILE_ANY_ACCESS))
                /// </summary>
                public const uint GET_PACKET = 1508366;

                /// <summary>
                /// 将一个数据包提交到驱动程序
                /// 函数码的形式为:(CTL_CODE(FILE_DEVICE_PHYSICAL_NETCARD, 0x104, METHOD_OUT_DIRECT, FILE_ANY_ACCESS))
                /// </summary>
                public const uint SET_PACKET = 1508370;

                /// <summary>
                /// 控制表示中的端口
                /// </summary>
                public const uint SET_UDP_PORT = 1508374;
            }
        }

        /// <summary>
        /// The tunnel header built by Algorithm.Pack.RENRELIX is HEADER_LENGTH.RENRELIX2 bytes
        /// long.
        /// </summary>
        public static class RENRELIX
        {
            /// <summary>
            /// Each type code is one byte, 0x02..0x05, and the codes must stay distinct.
            /// </summary>
            public static class DATA_TYPE
            {
                /// <summary>
                /// 谷歌访问助手使用的协议类型
                /// 为什么我们在这儿使用一个字节的原因(1)使用单个占位符减少会话表的项(2)节约字节数
                /// 包含数据包的发送与接收
                /// </summary>
                public const Byte NORMAL = 0x02;

                /// <summary>
                /// 谷歌访问助手的回音服务
                /// </summary>
                public const Byte ECHO = 0x03;

                /// <summary>
                /// 多路数据
                /// </summary>
                public const Byte MULTIPLE_DOUBLE = 0x04;

                public const Byte MULTIPLE_TRIPLE = 0x05;
            }
        }

        /// <summary>
        /// 各种协议首部长度
        /// </summary>
        public static class HEADER_LENGTH
        {
            /// <summary>
            /// 用户数据包的首部长度，包含GOGOPACKET长度
            /// </summary>
            public const uint USER_PACKET = 40;

            /// <summary>
            /// 谷歌访问助手首部长度
            /// </summary>
            public const uint RENRELIX2 = 32;

            /// <summary>
            /// IPv4报文长度
            /// 在数据包头部中将用这个宏定义来区分
            /// </summary>
            public const uint IP = 20;

            /// <summary>
            /// UDP报文长度
            /// 在需要UDP头部中将用这个宏定义来区分
            /// </summary>
            public const uint UDP = 8;

            /// <summary>
            /// TCP报文长度
            /// 在需要TCP头部中将用这个宏定义来区分
            /// </summary>
            public const uint TCP = 20;

            /// <summary>
            /// DNS报文长度
            /// 在需要DNS头部中将用这个宏定义来区分
            /// </summary>
            public const uint DNS = 12;

            /// <summary>
            /// 嗅探的长度
            /// </summary>
            public const uint SNIFFER = 36;
        }

        /// <summary>
        /// IP协议版本
        /// </summary>
        public static class IP_VERSION
        {
            /// <summary>
            /// IPv4
            /// </summary>
            public const uint IPv4 = 4;
        }

        /// <summary>
        /// 端口
        /// </summary>
        public static class PORT
        {
            /// <summary>
            /// DNS端口
            /// 端口号被用来进程多路分解
            /// </summary>
            public const ushort DNS = 53;

            /// <summary>
            /// HTTP端口
            /// </summary>
            public const ushort HTTP = 80;

            /// <summary>
            /// HTTPS端口
            /// </summary>
            public const ushort HTTPS = 443;

            /// <summary>
            /// RENRELIX SEND PORT
            /// </summary>
            public const ushort RENRELIX_DATA_SEND = 8001;
        }

        /// <summary>
        /// 协议
        /// </summary>
        public static class PROTOCOL
        {
            /// <summary>
            /// ICMP
            /// </summary>
            public const uint ICMP = 1;

            /// <summary>
            /// TCP
            /// </summary>
            public const uint TCP = 6;

            /// <summary>
            /// UDP
            /// </summary>
            public const uint UDP = 17;
        }

        /// <summary>
        /// TCP相关常量
        /// </summary>
        public static class TCP
        {
            public static class OPTION 
            {
                public static class MSS
                {
                    /// <summary>
                    /// In TCP, option kind 2 is the maximum segment size option. Its length of 4
                    /// counts the kind byte, the length byte and the 2-byte value.
                    /// </summary>
                    public const byte VALUE = 2;

                    public const byte LENGTH = 4;

                    /// <summary>
                    /// 1280 is 200 bytes below the 1480 MTU.
                    /// </summary>
                    public const ushort MAX = 1280;
                }
            }
        }
    }
}
