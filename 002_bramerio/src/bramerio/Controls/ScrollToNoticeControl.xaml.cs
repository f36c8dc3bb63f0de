/*
 * Code-behind for a user control whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace bramerio
{
    public partial class ScrollToNoticeControl : UserControl
    {
        public ScrollToNoticeControl()
        {
            InitializeComponent();
        }
    }
}
