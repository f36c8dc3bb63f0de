/*
 * Drives a password-reset screen: the user enters a phone number, asks for a verification code,
 * then submits that code with a new password. Both commands do their work on a background task and
 * turn every failure, whether a local format check or a nonzero server Code, into an exception
 * whose message is shown in a dialog. A successful reset passes the id returned by the code check
 * into the reset call, saves the phone as the username, clears the saved password and asks the
 * window to switch to the login page.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Input;

namespace bramerio
{
    public class ForgetPasswordViewModel : ViewModelBase
    {
        #region Property
        private string _Username;
        /// <summary>
        /// Each setter goes through Set, which stores the value and raises a change notification
        /// for bound views only when the value actually differs.
        /// </summary>
        public string Username
        {
            get { return _Username; }
            set { Set(() => Username, ref _Username, value); }
        }
        private string _VerificationCode;
        public string VerificationCode
        {
            get { return _VerificationCode; }
            set { Set(() => VerificationCode, ref _VerificationCode, value); }
        }
        private bool _IsBusy;
        public bool IsBusy
        {
            get { return _IsBusy; }
            set { Set(() => IsBusy, ref _IsBusy, value); }
        }
        private string _Password;
        public string Password
        {
            get { return _Password; }
            set { Set(() => Password, ref _Password, value); }
        }
        private bool _RegisterIsRunning;
        public bool RegisterIsRunning
        {
            get { return _RegisterIsRunning; }
            set { Set(() => RegisterIsRunning, ref _RegisterIsRunning, value); }
        }
        private RegisterType _RegisterType;
        /// <summary>
        /// The numeric value of RegisterType is what the verification-code request sends to the
        /// server.
        /// </summary>
        public RegisterType RegisterType
        {
            get { return _RegisterType; }
            set { Set(() => RegisterType, ref _RegisterType, value); }
        }
        #endregion

        #region Command
        public ForgetPasswordViewModel()
        {
            // Password starts as an empty string rather than null, so LegalPassword is handed a
            // string even if the user never types one.
            _Password = "";
            // Defaults to ForgetPassword, so the code request sends that value's number unless
            // RegisterType is changed.
            _RegisterType = RegisterType.ForgetPassword;

            GetVerificationCodeCommand = new RelayCommand(GetVerificationCodeCommandExcute);
            RegisterCommand = new RelayCommand(RegisterCommandExcute);
        }

        public ICommand GetVerificationCodeCommand { get; set; }

        /// <summary>
        /// The phone format is checked before any network call, and a malformed number or a nonzero
        /// reply Code both land in the catch below. Nothing further happens on success.
        /// </summary>
        private void GetVerificationCodeCommandExcute()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    if (!SecurityManager.LeaglPhone(Username))
                    {
                        throw new Exception(DialogContentMessage.PhoneFormatError);
                    }
                    var model = WebService.GetPhoneVerificationCode(DDIC.Read<string>(EKey.DialingCode), Username, (int)RegisterType);
                    if (model.Code != 0)
                    {
                        throw new Exception(model.Msg);
                    }
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    DialogManager.Show(ex.Message, UIMessage.RegisterTitle, null);
                }
            });
        }

        public ICommand RegisterCommand { get; set; }

        /// <summary>
        /// The work runs on a background task, wrapped by ViewModelBaseHelper.RunCommand, which is
        /// given the RegisterIsRunning property selector.
        /// </summary>
        private void RegisterCommandExcute()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                ViewModelBaseHelper.RunCommand(this, () => RegisterIsRunning, () =>
                {
                    try
                    {
                        // Username is read once, so the same phone number is validated, checked
                        // with the server, reset and saved even if the bound property changes
                        // mid-run.
                        var username = Username;
                        // Checks run in the order phone, code, password, so only the first failing
                        // rule's message reaches the dialog.
                        if (!SecurityManager.LeaglPhone(username))
                        {
                            throw new Exception(DialogContentMessage.PhoneFormatError);
                        }
                        if (!SecurityManager.LegalVerificationCode(VerificationCode))
                        {
                            throw new Exception(DialogContentMessage.VerificationCodeFormatError);
                        }
                        if (!SecurityManager.LegalPassword(Password))
                        {
                            throw new Exception(DialogContentMessage.PasswordFormatError);
                        }
                        var model = WebService.CheckPhoneVerificationCode(DDIC.Read<string>(EKey.DialingCode), username, VerificationCode, 4);
                        if (model.Code != 0)
                        {
                            throw new Exception(model.Msg);
                        }
                        // The reset call only runs after the code check succeeded, and it receives
                        // model.Data.Id from that check's reply.
                        var resetmodel = WebService.WebForgetPassword(DDIC.Read<string>(EKey.DialingCode), username, Password, model.Data.Id);
                        if (resetmodel.Code != 0)
                        {
                            throw new Exception(resetmodel.Msg);
                        }
                        // Only the phone is kept: the stored password is cleared rather than set
                        // to the new one.
                        DDIC.Write(EKey.Username, username);
                        DDIC.Write(EKey.Password, "");
                        DialogManager.Show(UIMessage.ResetSuccess, UIMessage.Tips, null);

                        // Sent only after a successful reset, because any exception above skips
                        // straight to the failure dialog.
                        Messenger.Default.Send<object>(ApplicationPageType.Login, MessengerToken.ChangeToOtherWindowPageCommand);
                    }
                    catch (Exception ex)
                    {
                        DialogManager.Show(ex.Message, UIMessage.ResetFail, null);
                    }
                });
            });
        }

        #endregion
    }
}
