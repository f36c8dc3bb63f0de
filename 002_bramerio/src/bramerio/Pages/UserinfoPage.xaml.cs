/*
 * Code-behind for the user info page that only loads its XAML.
 */
namespace bramerio
{
    /// <summary>
    ///     UserinfoPage.xaml 的互動邏輯
    /// </summary>
    public partial class UserinfoPage : BasePage
    {
        public UserinfoPage()
        {
            InitializeComponent();
        }
    }
}
