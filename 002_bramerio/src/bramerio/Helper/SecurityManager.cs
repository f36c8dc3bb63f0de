using System.Text.RegularExpressions;

namespace bramerio
{
    /// <summary>
    /// 输入合法性检查
    /// </summary>
    public static class SecurityManager
    {
        /// <summary>
        /// 手机号：6到15位数字
        /// </summary>
        public static bool LeaglPhone(string value)
        {
            return value != null && Regex.IsMatch(value, @"^\d{6,15}$");
        }

        /// <summary>
        /// 邮箱
        /// </summary>
        public static bool LegalEmail(string value)
        {
            return value != null && Regex.IsMatch(value, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// 密码：6到20位非空白字符
        /// </summary>
        public static bool LegalPassword(string value)
        {
            return value != null && Regex.IsMatch(value, @"^\S{6,20}$");
        }

        /// <summary>
        /// 验证码：4到6位数字
        /// </summary>
        public static bool LegalVerificationCode(string value)
        {
            return value != null && Regex.IsMatch(value, @"^\d{4,6}$");
        }

        /// <summary>
        /// 输入的是否全为数字
        /// </summary>
        public static bool LeaglNumber(string value)
        {
            return value != null && Regex.IsMatch(value, @"^\d+$");
        }
    }
}
