/*
 * Import window that offsets itself once loaded and closes when Import is clicked; no import work
 * happens in this code.
 */
using System.Windows;
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// ImportDesktopApplicationsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImportDesktopApplicationsWindow : Window
    {
        public ImportDesktopApplicationsWindow()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The net shift is 230 right and 10 down; the outer assignment repeats the value that
            // += already set.
            this.Left = this.Left += 230;
            this.Top = this.Top += 10;
        }
        private void Import_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
