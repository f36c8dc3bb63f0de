/*
 * Code-behind for a BasePage whose content comes entirely from XAML; the constructor only loads
 * that markup.
 */
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;

namespace bramerio {
    /// <summary>
    /// AboutusPage.xaml 的交互逻辑
    /// </summary>
    public partial class AboutusPage : BasePage {
        public AboutusPage() {
            InitializeComponent();
        }
    }
}
