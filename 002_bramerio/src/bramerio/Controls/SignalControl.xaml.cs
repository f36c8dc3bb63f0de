/*
 * User control code-behind; the constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;


namespace bramerio
{
    public partial class SignalControl : UserControl
    {
        public SignalControl()
        {
            InitializeComponent();
        }
    }
}
