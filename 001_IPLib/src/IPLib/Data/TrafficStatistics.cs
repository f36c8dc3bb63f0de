using System; 

namespace IPLib
{
    /// <summary>
    /// 流量统计
    /// </summary>
    public class TrafficStatistics
    { 
        /// <summary>
        /// 上次累计接收字节
        /// </summary>
        private Int64 lastTotalReceive = 0;

        /// <summary>
        /// 累计接收到的字节数
        /// </summary>
        public Int64 TotalReceive { get; set; } = 0;

        /// <summary>
        /// 上次累计发送字节
        /// </summary>
        private Int64 lastTotalSend = 0;

        /// <summary>
        /// 累计发送字节
        /// </summary>
        public Int64 TotalSend { get; set; } = 0;

        /// <summary>
        /// 获取发送流量差值
        /// </summary>
        public Int64 GetDifferenceSendWithLastTime()
        {
            var temp = TotalSend - lastTotalSend;
            lastTotalSend = TotalSend;
            return temp;
        }

        /// <summary>
        /// 获取接收流量差值
        /// </summary>
        public Int64 GetDifferenceReceiveWithLastTime()
        {
            var temp = TotalReceive - lastTotalReceive;
            this.lastTotalReceive = TotalReceive;
            return temp;
        }
    }
}
