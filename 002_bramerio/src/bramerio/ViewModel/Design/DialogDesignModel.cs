/*
 * Fills a DialogViewModel with a sample title, body text and two button captions for the WPF
 * designer. Each read of Instance constructs a new object, so designer bindings never share one.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;

namespace bramerio
{
    public class DialogDesignModel : DialogViewModel
    {
        /// <summary>
        /// 用于WPF界面数据绑定设计时提供数据
        /// </summary>
        public static DialogDesignModel Instance
        {
            get
            {
                DialogDesignModel localInstance = new DialogDesignModel();
                return localInstance;
            }
        }
        public DialogDesignModel()
        {
            this.Title = "加速连接断开";
            this.Content = "您使用的 蒲公英-奥斯卡的311111 这个加速连接已经断开。您可以更换默认加速线路继续使用。";
            this.LeftButtonContent = "确定";
            this.RightButtonContent = "更换线路";
        }
    }
}
