/*
 * Fills UserinfoViewModel with sample username, package type and date text for the WPF designer.
 * The date is assigned as plain text and is never parsed here, and Instance returns a new object
 * on each read.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
    public class UserinfoDesignModel : UserinfoViewModel
    {
        /// <summary>
        /// 用于WPF界面数据绑定设计时提供数据
        /// </summary>
        public static UserinfoDesignModel Instance
        {
            get
            {
                UserinfoDesignModel localInstance = new UserinfoDesignModel();
                return localInstance;
            }
        }

        public UserinfoDesignModel()
        {
            this.Username = "user#usrname";
            this.PackageType = "packettype#";
            this.Date = "2008-98-32";
        }
    }
}
