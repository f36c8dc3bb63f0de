namespace bramerio
{
    /// <summary>
    /// 后台接口：路径接在 Default.Domain（形如 http://host/）之后
    /// </summary>
    public static class WebServiceApi
    {
        /// <summary>
        /// 操作系统
        /// </summary>
        public enum Os
        {
            Windows = 1
        }

        /// <summary>
        /// 请求来源
        /// </summary>
        public enum Source
        {
            Pc = 1
        }

        /// <summary>
        /// 时间戳接口的操作，1 为扫码登录令牌
        /// </summary>
        public enum Operation
        {
            GetTimetamp = 0
        }

        public static class Url
        {
            public const string ApiUrl = "api/startup";
            public const string WebLoginUrl = "api/user/login";
            public const string WebTokenLoginUrl = "api/user/token_login";
            public const string WebQRTokenLoginUrl = "api/user/qr_login";
            public const string WebUserLogoutUrl = "api/user/logout";
            public const string WebGetVerificationCodeUrl = "api/sms/send";
            public const string WebCheckVerificationCodeUrl = "api/sms/check";
            public const string WebPhoneRegisterUrl = "api/user/register";
            public const string WebBindPhoneUrl = "api/user/bind_phone";
            public const string WebForgetPasswordUrl = "api/user/reset_password";
            public const string WebGetFreeTimeUrl = "api/user/free_time";
            public const string WebHeartbeatUrl = "api/heartbeat";
            public const string WebStartSpeedUrl = "api/speed/start";
            public const string WebStopSpeedUrl = "api/speed/stop";
            public const string WebNewsUrl = "api/news";
            public const string WebTimestampUrl = "api/timestamp";
            public const string WebErrorLogUrl = "api/log/error";
            public const string WebError2LogUrl = "api/log/debug";
        }
    }
}
