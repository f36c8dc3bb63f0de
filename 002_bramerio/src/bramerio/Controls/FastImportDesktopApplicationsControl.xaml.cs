/*
 * Opens the desktop application import window as a modal dialog, centered on the application's
 * main window, when the button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// FastImportDesktopApplicationsControl.xaml 的交互逻辑
    /// </summary>
    public partial class FastImportDesktopApplicationsControl : UserControl
    {
        public FastImportDesktopApplicationsControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Owner makes the dialog stay above the main window, and ShowDialog blocks until the
            // user closes it.
            var window = new ImportDesktopApplicationsWindow { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            window.ShowDialog();
        }
    }
}
