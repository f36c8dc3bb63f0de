namespace bramerio
{
    public partial class LinePage : BasePage
    {
        public LinePage()
        {
            InitializeComponent();
        }
    }
}
