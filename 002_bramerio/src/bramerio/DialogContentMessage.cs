namespace bramerio
{
    /// <summary>
    /// 对话框内容
    /// </summary>
    public static class DialogContentMessage
    {
        public const string AgreeAgreement = "请先阅读并同意用户协议与隐私政策";
        public const string UsernameFormatError = "账号格式错误，请输入手机号或邮箱";
        public const string PhoneFormatError = "手机号格式错误";
        public const string PasswordFormatError = "密码格式错误，请输入6-20位字符";
        public const string VerificationCodeFormatError = "验证码格式错误";
    }

    /// <summary>
    /// 对话框标题
    /// </summary>
    public static class UIMessage
    {
        public const string Tips = "提示";
        public const string LoginError = "登录失败";
        public const string RegisterTitle = "注册";
        public const string ResetSuccess = "密码已重置，请重新登录";
        public const string ResetFail = "重置密码失败";
        public const string ScanCodeFail = "扫码登录失败";
    }
}
