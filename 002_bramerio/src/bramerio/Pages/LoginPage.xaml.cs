using System.Windows;

namespace bramerio
{
    public partial class LoginPage : BasePage
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        private void WechatLogin_Click(object sender, RoutedEventArgs e)
        {
            var window = new WechatLoginWindow { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            window.ShowDialog();
        }
    }
}
