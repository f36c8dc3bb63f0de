namespace bramerio.OldResources
{
    /// <summary>
    /// 公共文字资源
    /// </summary>
    public static class Common
    {
        public static string DIalogWnd_Error { get; } = "错误";
        public static string DIalogWnd_Prompt { get; } = "提示";
        public static string HelpCenterUrl { get; } = "https://support.vendor.example/zh-hans/";
    }
}
