/*
 * A plain dialing list user control with no code-behind logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
    /// <summary>
    /// 拨号列表控件
    /// </summary>
    public partial class DialingCodeItemListControl : UserControl
    {
        /// <summary>
        /// 拨号列表
        /// </summary>
        public DialingCodeItemListControl()
        {
            InitializeComponent();
        }
    }
}
