using Microsoft.Win32;

namespace DisableAndEnableIPv6
{
    public class IPv6Service
    {
        /// <summary>
        /// 禁用所有网卡的IPv6协议
        /// </summary>
        /// <returns>成功禁用的网卡名称列表</returns>
        public static string[] Disable()
        {
            var disabledCards = NetworkCardService.DisableIPv6();
            var result = new string[disabledCards.Count];
            for (int i = 0; i < disabledCards.Count; i++)
            {
                result[i] = disabledCards[i];
            }
            return result;
        }
        /// <summary>
        /// 启用IPv6协议，网卡列表NetworkCards为禁用返回的网卡列表
        /// </summary>
        public static string[] Enable(string[] DisableNetworkCards)
        {
            var enabledCards = NetworkCardService.EnableIPv6(DisableNetworkCards);
            var result = new string[enabledCards.Count];
            for (int i = 0; i < enabledCards.Count; i++)
            {
                result[i] = enabledCards[i];
            }
            return result;

        }
        /// <summary>
        /// 获取所有网卡名称
        /// </summary>
        /// <returns>网卡名称列表</returns>
        public static string[] GetAllNetworkCards()
        {
            var cards = NetworkCardService.GetAllNetworkCardName();
            var result = new string[cards.Count];
            for (int i = 0; i < cards.Count; i++)
            {
                result[i] = cards[i];
            }
            return result;
        }
    }
}
