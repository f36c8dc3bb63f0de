/*
 * Gives LoginViewModel sample username and password values for the WPF designer. Instance
 * constructs a new object on every read instead of caching one.
 */
using GalaSoft.MvvmLight;

namespace bramerio
{
    /// <summary>
    /// LoginWindow的DesignModel
    /// </summary>
    public class LoginDesignModel : LoginViewModel
    {
        /// <summary>
        /// 创建一个StaticPropertyDesignModel类的静态实例
        /// 它可用于WPF界面数据绑定设计时提供数据
        /// </summary>
        public static LoginDesignModel Instance
        {
            get
            {
                LoginDesignModel localInstance = new LoginDesignModel();
                return localInstance;
            }
        }
        public LoginDesignModel()
        {
            this.Username = "13900000000";
            this.Password = "123456";
        }
    }
}
