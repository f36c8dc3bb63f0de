using System;
using System.Globalization;

namespace bramerio
{
    /// <summary>
    /// 页面类型转换为对应的页面
    /// </summary>
    public class ApplicationPageValueConverter : BaseValueConverter<ApplicationPageValueConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((ApplicationPageType)value)
            {
                case ApplicationPageType.Startup:
                    return new StartupPage();
                case ApplicationPageType.AutoLogin:
                    return new AutoLoginPage();
                case ApplicationPageType.Login:
                    return new LoginPage();
                case ApplicationPageType.QRCodeLogin:
                    return new QRCodeLoginPage();
                case ApplicationPageType.PhoneRegister:
                    return new PhoneRegisterPage();
                case ApplicationPageType.EmailRegister:
                    return new EmailRegisterPage();
                case ApplicationPageType.BindingPhone:
                    return new BindingPhonePage();
                case ApplicationPageType.Acceleration:
                    return new AccelerationPage();
                case ApplicationPageType.AccelerationPattern:
                    return new AccelerationPatternPage();
                case ApplicationPageType.Line:
                    return new LinePage();
                case ApplicationPageType.Update:
                    return new UpdatePage();
                case ApplicationPageType.Pattern:
                    return new PatternPage();
                case ApplicationPageType.ForgetPassword:
                    return new ForgetPasswordPage();
                case ApplicationPageType.Aboutus:
                    return new AboutusPage();
                case ApplicationPageType.Setting:
                    return new SettingPage();
                case ApplicationPageType.Userinfo:
                    return new UserinfoPage();
                default:
                    return null;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
