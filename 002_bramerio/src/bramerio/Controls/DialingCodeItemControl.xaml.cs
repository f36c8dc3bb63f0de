/*
 * A clickable dialing item. Its click handler raises ChangeDialingCodeItemEvent for local
 * listeners, then broadcasts on the MvvmLight IsCheckedDialing token so that registered
 * DialingControl instances uncheck their toggle buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace bramerio
{
    /// <summary>
    /// 拨号成员控件
    /// </summary>
    public partial class DialingCodeItemControl : UserControl
    {
        /// <summary>
        /// 点击选中成员事件
        /// </summary>
        public event EventHandler ChangeDialingCodeItemEvent;

        /// <summary>
        /// 拨号成员
        /// </summary>
        public DialingCodeItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 拨号成员被点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChangeDialingCodeItemClick(object sender, MouseButtonEventArgs e)
        {
            // Forwards the original sender and mouse args unchanged; nothing is raised when no
            // handler is attached.
            ChangeDialingCodeItemEvent?.Invoke(sender, e);
            // Sent after the local event with a null payload, because subscribers only need the
            // notification itself.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, MessengerToken.IsCheckedDialing);
        }

    }
}
