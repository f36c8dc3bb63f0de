/*
 * Handles password login and every successful login that reaches it by message. Loaded fills the
 * fields with the stored credentials and clears the auto-login token. The login command runs on a
 * background task and checks the input in a fixed order before it calls WebService.PasswordLogin.
 * A good result is sent under MessengerToken.LoginSuccessfully, and the constructor registers
 * LoginSuccessfullyExcute for that same token. That handler receives the payload, whether it came
 * from here or from the QR-code view model, stores the LoginModel's fields through DDIC and
 * switches the page to Acceleration.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace bramerio
{
    public class LoginViewModel : ViewModelBase
    {
        #region String
        private string _Username;
        public string Username
        {
            get { return _Username; }
            set { Set(() => Username, ref _Username, value); }
        }
        private string _Password;
        public string Password
        {
            get { return _Password; }
            set { Set(() => Password, ref _Password, value); }
        }
        private bool _LoginIsRunning;
        public bool LoginIsRunning
        {
            get { return _LoginIsRunning; }
            set { Set(() => LoginIsRunning, ref _LoginIsRunning, value); }
        }
        bool IsFirstOpen { get; set; }
        #endregion

        #region Command
        public LoginViewModel()
        {
            // Both fields start as empty strings rather than null. Loaded then replaces them with
            // whatever DDIC returns.
            _Username = "";
            _Password = "";
            IsFirstOpen = true;

            LoginCommand = new RelayCommand(LoginCommandExcute);
            LoadedCommand = new RelayCommand(LoadedCommandExcute);

            // Any sender of LoginSuccessfully reaches this instance, including the QR-code login
            // polling thread.
            Messenger.Default.Register<object>(this, MessengerToken.LoginSuccessfully, LoginSuccessfullyExcute);
        }

        public ICommand LoginCommand { get; set; }
        public ICommand LoadedCommand { get; set; }

        private void LoadedCommandExcute()
        {
            Username = DDIC.Read<string>(EKey.Username);
            Password = DDIC.Read<string>(EKey.Password);
            // The auto-login token is cleared on every load. A new one is written only when a
            // successful login returns a non-blank Token.
            DDIC.Write(EKey.AutoLoginToken, "");
        }

        private void LoginCommandExcute()
        {
            // The blocking web call and the closing sleep run on a pool thread rather than the UI
            // thread.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                ViewModelBaseHelper.RunCommand(this, () => LoginIsRunning, () =>
                {

                    // The checks run in order: agreement, then username (phone or email format),
                    // then password format. The first failure shows a dialog and returns without
                    // calling the service.
                    if (!ServiceLocator.Current.GetInstance<ApplicationViewModel>().IsAgreeAgreement)
                    {
                        DialogManager.Show(DialogContentMessage.AgreeAgreement, UIMessage.LoginError, null);
                        return;
                    }
                    if (!SecurityManager.LeaglPhone(Username) && !SecurityManager.LegalEmail(Username))
                    {

                        DialogManager.Show(DialogContentMessage.UsernameFormatError, UIMessage.LoginError, null);
                        return;
                    }
                    if (!SecurityManager.LegalPassword(Password))
                    {
                        DialogManager.Show(DialogContentMessage.PasswordFormatError, UIMessage.LoginError, null);
                        return;
                    }
                    try
                    {
                        // These copies make the credentials saved after success exactly the ones
                        // that were sent, even if the bound properties change during the call.
                        var username = Username;
                        var password = Password;
                        var model = WebService.PasswordLogin(username, password);
                        // Codes 3001 and 3081 get a Register/Cancel dialog on the UI dispatcher.
                        // Choosing Register asks for the PhoneRegister page. Any other non-zero
                        // code only shows its message.
                        if (model.Code == 3001 || model.Code == 3081)
                        {
                            Application.Current.Dispatcher.BeginInvoke((Action)delegate
                            {
                                if (DialogManager.UIShowDialog(model.Msg, UIMessage.LoginError, DialogType.RegisterCancel, null) == DialogResultType.Register)
                                {
                                    Messenger.Default.Send<object>(ApplicationPageType.PhoneRegister, MessengerToken.ChangeToOtherWindowPageCommand);
                                }
                            });
                            return;
                        }
                        if (model.Code != 0)
                        {
                            DialogManager.Show(model.Msg, UIMessage.LoginError, null);
                            return;
                        }
                        // Credentials are stored only when Code is 0. The password may be blanked
                        // again by the success handler, which runs during the Send below.
                        DDIC.Write(EKey.Username, username);
                        DDIC.Write(EKey.Password, password);
                        Messenger.Default.Send<object>(model.Data, MessengerToken.LoginSuccessfully);
                    }
                    catch (Exception ex)
                    {
                        DialogManager.Exception(ex, UIMessage.LoginError);
                    }
                    // The three-second pause runs only after the try block finishes or an
                    // exception is handled. Every early return above skips it.
                    Thread.Sleep(3000);
                });
            });
        }
        private void LoginSuccessfullyExcute(object value)
        {
            // A payload that is not a LoginModel is ignored, so nothing is stored and the page
            // does not change.
            LoginModel model = value as LoginModel;
            if (model == null)
            {
                return;
            }
            DDIC.Write(EKey.Userinfo, model.UserInfo);
            DDIC.Write(EKey.Rules, model.Rules);
            DDIC.Write(EKey.GroupInfo, model.GroupInfo);
            DDIC.Write(EKey.Loads, model.Loads);
            DDIC.Write(EKey.Entrances, model.Entrances);
            DDIC.Write(EKey.Ack, model.HeartbeatAck);
            DDIC.Write(EKey.Keys, model.Keys);
            DDIC.Write(EKey.InvitationOpen, model.Switch.InviteOpen);
            if (!string.IsNullOrWhiteSpace(model.Token))
            {
                DDIC.Write(EKey.AutoLoginToken, model.Token);
            }
            DDIC.Write(EKey.Ports, model.Ports);

            // Navigation and the line-item update are sent only after all the login data has been
            // written.
            Messenger.Default.Send<object>(ApplicationPageType.Acceleration, MessengerToken.ChangeToOtherWindowPageCommand);
            Messenger.Default.Send<object>(model, MessengerToken.UpdateCurrentLineItemCommand);
            // With remember-password off, the password just saved is erased, so the next Loaded
            // fills an empty password.
            if (!ServiceLocator.Current.GetInstance<ApplicationViewModel>().IsRememberPassword)
            {
                DDIC.Write(EKey.Password, "");
            }
        }

        #endregion
    }

}
