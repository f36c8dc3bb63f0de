/*
 * Shows the invitation page in an embedded web view and moves the window slightly from its startup
 * location.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace bramerio
{
    /// <summary>
    /// InvitationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InvitationWindow : Window
    {
        public InvitationWindow()
        {
            InitializeComponent();

            // Joins Default.Domain, which WebService.Initiate assigns, with the invitation path
            // and CommandManager's auto-login suffix.
            webView.Url = Default.Domain + Default.InvitationPageUrl + CommandManager.AutoLoginPostfix();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = this.Left += 150;
            this.Top = this.Top += 30;
        }
    }
}
