/*
 * Holds one link-quality snapshot: delay statistics in milliseconds, packet count and loss
 * percentage, printed as one line by ToString.
 */
namespace IPLib
{
    /// <summary>
    /// 延迟信息
    /// </summary>
    public class DelayInformation
    {
        public int Mdev { get; set; }
        public int SendPacketCount { get; set; }
        public ushort Port { get; set; }
        public int Delay { get; set; } = 1000;
        public int MinDelay { get; set; } = 1000;
        public int MaxDelay { get; set; } = 1000;
        /// <summary>
        /// These defaults describe total loss (100 percent, 1000 ms delays) until measured values
        /// replace them.
        /// </summary>
        public int Lost { get; set; } = 100;
        public int AveDelay { get; set; } = 1000;

        public override string ToString()
        {
            return $"平均延迟：{Delay} 最小延迟：{MinDelay} 最大延迟：{MaxDelay} 发包总数：{SendPacketCount} MDEV：{Mdev} 丢包率：{Lost} %";
        }
    }
}
