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
            var a = NetworkCardService.DisableIPv6();
            var b = new string[a.Count];
            for (int i = 0; i < a.Count; i++)
            {
                b[i] = a[i];
            }
            return b;
        }
        /// <summary>
        /// 启用IPv6协议，网卡列表NetworkCards为禁用返回的网卡列表
        /// </summary>
        public static string[] Enable(string[] DisableNetworkCards)
        {
            var a = NetworkCardService.EnableIPv6(DisableNetworkCards);
            var b = new string[a.Count];
            for (int i = 0; i < a.Count; i++)
            {
                b[i] = a[i];
            }
            return b;

        }
        /// <summary>
        /// 获取所有网卡名称
        /// </summary>
        /// <returns>网卡名称列表</returns>
        public static string[] GetAllNetworkCards()
        {
            var a = NetworkCardService.GetAllNetworkCardName();
            var b = new string[a.Count];
            for (int i = 0; i < a.Count; i++)
            {
                b[i] = a[i];
            }
            return b;
        }
    }
}
