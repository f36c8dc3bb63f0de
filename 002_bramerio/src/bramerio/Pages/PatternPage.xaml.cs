namespace bramerio
{
    public partial class PatternPage : BasePage
    {
        public PatternPage()
        {
            InitializeComponent();
        }
    }
}
