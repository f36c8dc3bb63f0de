/*
 * Code-behind for a user control; its constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace bramerio
{
    public partial class NoticeItemControl : UserControl
    {
        public NoticeItemControl()
        {
            InitializeComponent();
        }
    }
}
