using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
    /// <summary>
    /// 拨号项
    /// </summary>
    public partial class DialingControl : UserControl
    {
        /// <summary>
        /// 拨号项
        /// </summary>
        public DialingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 控件加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registering here and unregistering in Unloaded means the toggle reacts to
            // IsCheckedDialing only while the control is loaded.
            Messenger.Default.Register<object>(this, MessengerToken.IsCheckedDialing, IsCheckedDialing);
        }

        /// <summary>
        /// 取消默认选中状态
        /// </summary>
        /// <param name="obj"></param>
        private void IsCheckedDialing(object obj)
        {
            toggleButton.IsChecked = false;
        }

        /// <summary>
        /// 控件卸载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // This drops every registration this instance holds, so the messenger stops calling
            // into the unloaded control.
            Messenger.Default.Unregister(this);
        }
    }
}
