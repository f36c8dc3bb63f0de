/*
 * Code-behind for a UserControl whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// AppLogoControl.xaml 的交互逻辑
    /// </summary>
    public partial class AppLogoControl : UserControl
    {
        public AppLogoControl()
        {
            InitializeComponent();
        }
    }
}
