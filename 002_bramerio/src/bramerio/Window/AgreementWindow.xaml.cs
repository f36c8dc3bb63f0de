/*
 * Code-behind for the agreement window, which only loads its XAML and adds no behavior.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace bramerio
{
    /// <summary>
    /// AgreementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AgreementWindow : Window
    {
        public AgreementWindow()
        {
            InitializeComponent();
        }
    }
}
