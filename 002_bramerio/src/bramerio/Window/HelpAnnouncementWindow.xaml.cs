/*
 * Announcement window whose only logic shifts it away from its startup position once it has
 * loaded.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;

namespace bramerio
{
    /// <summary>
    /// HelpAnnouncementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HelpAnnouncementWindow : Window
    {
        public HelpAnnouncementWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The inner += already moves the window and the outer assignment stores the same
            // value, so the net shift is 230 right and 10 down.
            this.Left = this.Left += 230;
            this.Top = this.Top += 10;
        }
    }
}
