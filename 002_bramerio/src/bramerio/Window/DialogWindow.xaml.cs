/*
 * Shows a dialog bound to the supplied DialogViewModel, which is set as DataContext before the
 * XAML loads.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;

namespace bramerio
{
    /// <summary>
    /// DialogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DialogWindow : Window
    {
        public DialogWindow(DialogViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
