/*
 * Code-behind for a BasePage whose content comes entirely from XAML; the constructor only loads
 * that markup.
 */
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// AutoLoginPage.xaml 的交互逻辑
    /// </summary>
    public partial class AutoLoginPage : BasePage
    {
        public AutoLoginPage()
        {
            InitializeComponent();
        }
    }
}
