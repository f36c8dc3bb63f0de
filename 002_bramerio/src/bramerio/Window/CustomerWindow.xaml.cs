/*
 * Offers two customer service channels, each of which closes this window before opening the chosen
 * channel.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// CustomerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerWindow : Window
    {
        public CustomerWindow()
        {
            InitializeComponent();
        }
        private void Online_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            var windows = new OnlineServiceWindow();
            // The new window is owned by the application's main window and centered over it.
            windows.Owner = System.Windows.Application.Current.MainWindow;
            windows.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            windows.Show();
        }

        private void QQ_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            // The external address comes from Default.Customer.
            BrowserHelper.OpenStaticUrl(Default.Customer);
        }
    }
}
