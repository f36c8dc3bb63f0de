/*
 * Runs when the view loads. A background task reads the saved login token and logs in with it only
 * if the token is not blank and the stored auto-login and agreement flags are both true. A
 * successful reply is broadcast as LoginSuccessfully. Every other outcome ends by sending a change
 * to the Login page: a blank token, a false flag, a nonzero code or any exception.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;

namespace bramerio
{
    public class AutoLoginViewModel : ViewModelBase
    {
        public System.Windows.Input.ICommand LoadedCommand { get; set; }

        public AutoLoginViewModel()
        {
            //加载命令
            LoadedCommand = new RelayCommand(LoadedCommandExcute);
        }

        private void LoadedCommandExcute()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string myLoginToken = DDIC.Read<string>(EKey.AutoLoginToken);
                    if (!string.IsNullOrWhiteSpace(myLoginToken) && DDIC.Read<bool>(EKey.IsAutoLogin) && DDIC.Read<bool>(EKey.IsAgreeAgreement))
                    {
                        var response = WebService.TokenLogin(myLoginToken);
                        //处理登陆返回数据
                        if (response.Code == 0)
                        {
                            Messenger.Default.Send<object>(response.Data, MessengerToken.LoginSuccessfully);
                            // Returning here skips the fallback navigation below, so exactly one
                            // of the two messages is sent.
                            return;
                        }
                    }
                }
                catch
                {

                }

                Messenger.Default.Send<object>(ApplicationPageType.Login, MessengerToken.ChangeToOtherWindowPageCommand);
            });
        }
    }
}
