/*
 * Loads the user info layout defined in XAML; the code-behind adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// UserinfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserinfoControl : UserControl
    {
        public UserinfoControl()
        {
            InitializeComponent();
        }
    }
}
