using System.Collections.Concurrent;

namespace bramerio
{
    /// <summary>
    /// 默认
    /// </summary>
    public static class Default
    {
        /// <summary>
        /// 主版本
        /// </summary>
        public static readonly string MajorVersion = "v6";
        /// <summary>
        /// 完整版本
        /// </summary>
        public static readonly string FullVersion = "6.8.8.1";

        /// <summary>
        /// 备用域名
        /// </summary>
        public static string[] Domains = new string[] 
        { 
            "node1.example",
            "node2.example",         
            "node3.example",
            "node4.example",
            "node5.example",
            "node6.example",
            "node7.example" 

        };

        /// <summary>
        /// 通讯域名
        /// </summary>
        public static string Customer = @"203.0.113.10";

        /// <summary>
        /// 请求接口域名
        /// </summary>
        public static string Domain = @"node2.example";

        /// <summary>
        /// 支付域名
        /// </summary>
        public static string PayDomain = @"https://web.node6.example/login";

        /// <summary>
        /// 邮箱
        /// </summary>
        public static string email = @"support@mail.example";

        /// <summary>
        /// 注册协议
        /// </summary>
        public static string RegisterAgreement = @"https://web.node7.example/agreement";
        /// <summary>
        /// 注册隐私权政策
        /// </summary>
        public static string privacyAgreement = @"https://web.node1.example/privacy";

        /// <summary>
        /// 邀请页面，接在 Domain 之后
        /// </summary>
        public static string InvitationPageUrl = @"invitation?_from=bramerio";

        /// <summary>
        /// 注册表主项名
        /// </summary>
        public static string Major = @"Dordevio";

        /// <summary>
        /// 注册表次项名
        /// </summary>
        public static string Minor = @"Dordevio";

        /// <summary>
        /// 注册表横断节
        /// </summary>
        public static string Section = @"Dordevio";

        /// <summary>
        /// 标题名称
        /// </summary>
        public static string Title = @"Dordevio";
    }
}
