namespace bramerio
{
    public partial class StartupPage : BasePage
    {
        public StartupPage()
        {
            InitializeComponent();
        }
    }
}
