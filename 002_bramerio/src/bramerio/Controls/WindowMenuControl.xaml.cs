/*
 * A window menu user control whose only code-behind step is loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// 窗口菜单控件
    /// </summary>
    public partial class WindowMenuControl : UserControl
    {
        /// <summary>
        /// 窗口菜单
        /// </summary>
        public WindowMenuControl()
        {
            InitializeComponent();
        }
    }
}
