/*
 * Loads the product list layout defined in XAML; the code-behind adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// ProductListControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductListControl : UserControl
    {
        public ProductListControl()
        {
            InitializeComponent();
        }
    }
}
