namespace bramerio
{
    public partial class EmailRegisterPage : BasePage
    {
        public EmailRegisterPage()
        {
            InitializeComponent();
        }
    }
}
