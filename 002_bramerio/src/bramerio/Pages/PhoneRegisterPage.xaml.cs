using System;

namespace bramerio
{
    public partial class PhoneRegisterPage : BasePage
    {
        public PhoneRegisterPage()
        {
            InitializeComponent();
        }

        private void VerificationCode_Click(object sender, EventArgs e)
        {
            ((RegisterViewModel)DataContext).GetVerificationCodeCommand.Execute(null);
        }
    }
}
