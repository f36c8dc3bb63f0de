/*
 * Base view model for phone registration and phone binding forms, with the mode chosen by the
 * RegisterType passed to the constructor. Getting a verification code and registering each run on
 * a background task; validation failures and non-zero server codes become exceptions whose
 * messages are shown in an error dialog. Phone registration checks the code, registers, saves the
 * credentials in DDIC and then logs in with those stored values, falling back to the login page if
 * that fails. Phone binding checks the code, binds the phone to the stored WechatId and announces
 * the returned login data directly.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
    public abstract class RegisterViewModel : ViewModelBase
    {
        private string _Username;
        /// <summary>
        /// 用户名
        /// </summary>
        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                Set(() => Username, ref _Username, value);
            }
        }

        private string _VerificationCode;
        /// <summary>
        /// 验证码
        /// </summary>
        public string VerificationCode
        {
            get
            {
                return _VerificationCode;
            }
            set
            {
                Set(() => VerificationCode, ref _VerificationCode, value);
            }
        }

        private bool _IsBusy;
        /// <summary>
        /// 是否处于忙
        /// 这个属性不能处理异步返回的情况，请注意异步返回的情况
        /// </summary>
        public bool IsBusy
        {
            get { return _IsBusy; }
            set { Set(() => IsBusy, ref _IsBusy, value); }
        }

        private string _Password;
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                Set(() => Password, ref _Password, value);
            }
        }

        private bool _RegisterIsRunning;
        /// <summary>
        /// 是否正在注册
        /// </summary>
        public bool RegisterIsRunning
        {
            get
            {
                return _RegisterIsRunning;
            }
            set
            {
                Set(() => RegisterIsRunning, ref _RegisterIsRunning, value);
            }
        }

        private RegisterType _RegisterType;
        /// <summary>
        /// 注册类型
        /// </summary>
        public RegisterType RegisterType
        {
            get
            {
                return _RegisterType;
            }
            set
            {
                Set(() => RegisterType, ref _RegisterType, value);
            }
        }

        private string _InvitationCode;
        /// <summary>
        /// 邀请码
        /// </summary>
        public string InvitationCode
        {
            get
            {
                return _InvitationCode;
            }
            set
            {
                Set(() => InvitationCode, ref _InvitationCode, value);
            }
        }

        /// <summary>
        /// Password starts as an empty string rather than null, and InvitationCode is prefilled
        /// from DDIC, so a stored code is sent with a phone registration unless the user changes
        /// it.
        /// </summary>
        public RegisterViewModel(RegisterType registerType)
            : base()
        {
            _Password = "";
            this.RegisterType = registerType;
            GetVerificationCodeCommand = new GalaSoft.MvvmLight.Command.RelayCommand(GetVerificationCodeCommandExcute);
            RegisterCommand = new GalaSoft.MvvmLight.Command.RelayCommand(RegisterCommandExcute);
            InvitationCode = DDIC.Read<string>(EKey.InvitationCode);
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        public System.Windows.Input.ICommand GetVerificationCodeCommand { get; set; }
        private void GetVerificationCodeCommandExcute()
        {
            System.Threading.Tasks.Task.Factory.StartNew(GetVerificationCodeCommandExcuteAsync);
        }
        private void GetVerificationCodeCommandExcuteAsync()
        {
            try
            {
                // The phone format is checked before any request; the thrown message becomes the
                // dialog text in the catch below.
                if (!SecurityManager.LeaglPhone(Username)) { throw new System.Exception(DialogContentMessage.PhoneFormatError); }
                // Sends the dialing code stored in DDIC together with the numeric value of
                // RegisterType.
                ResponseModel<PhonecodeModel> phonecodeRequest = WebService.GetPhoneVerificationCode(DDIC.Read<string>(EKey.DialingCode), Username, (int)RegisterType);
                // Any non-zero code counts as failure and the server's message is shown; success
                // shows nothing.
                if (phonecodeRequest.Code != 0)
                {
                    throw new System.Exception(phonecodeRequest.Msg);
                }
            }
            catch (System.Exception ex)
            {
                // Only this failure path touches IsBusy, resetting it to false before the error
                // dialog.
                IsBusy = false;
                DialogManager.Show(ex.Message, OldResources.Common.DIalogWnd_Error, null);
            }
        }

        /// <summary>
        /// 注册
        /// </summary>
        public System.Windows.Input.ICommand RegisterCommand { get; set; }
        private void RegisterCommandExcute()
        {
            System.Threading.Tasks.Task.Factory.StartNew(RegisterCommandExcuteAsync);
        }
        private void RegisterCommandExcuteAsync()
        {
            // The body runs through ViewModelBaseHelper.RunCommand with the RegisterIsRunning
            // property; the follow-up login also runs inside it.
            ViewModelBaseHelper.RunCommand(this, () => RegisterIsRunning, () =>
            {
                try
                {
                    if (this.RegisterType == RegisterType.Phone)
                    {
                        // Username and Password are copied before the network calls, so the values
                        // written to DDIC after success are the ones read here even if the bound
                        // fields change meanwhile.
                        string username_tmp = this.Username;
                        string password_tmp = this.Password;
                        // Checks run in order phone, code, password; the first failure stops
                        // registration with its own message.
                        if (!SecurityManager.LeaglPhone(Username)) { throw new System.Exception(DialogContentMessage.PhoneFormatError); }
                        if (!SecurityManager.LegalVerificationCode(VerificationCode)) { throw new System.Exception(DialogContentMessage.VerificationCodeFormatError); }
                        if (!SecurityManager.LegalPassword(Password)) { throw new System.Exception(DialogContentMessage.PasswordFormatError); }
                        //验证码校验
                        ResponseModel<CheckPhoneVerificationCodeModel> responseCheckPhoneVerificationCode = WebService.CheckPhoneVerificationCode(DDIC.Read<string>(EKey.DialingCode), Username, VerificationCode, 1);
                        // The check passes 1 here while the binding branch passes 3; its Data.Id
                        // is handed to the registration call.
                        if (responseCheckPhoneVerificationCode.Code != 0) { throw new System.Exception(responseCheckPhoneVerificationCode.Msg); }
                        // Registers with the stored dialing code, phone, password, the check
                        // result's Id and the invitation code.
                        ResponseModel<LoginModel> response = WebService.PhoneRegister(
                            DDIC.Read<string>(EKey.DialingCode),
                            this.Username,
                            this.Password,
                            responseCheckPhoneVerificationCode.Data.Id,
                            InvitationCode);
                        if (response.Code != 0)
                        {
                            throw new System.Exception(response.Msg);
                        }
                        else
                        {
                            // These stored credentials are what the automatic login after this
                            // branch reads back.
                            DDIC.Write(EKey.Username, username_tmp);
                            DDIC.Write(EKey.Password, password_tmp);
                        }
                    }
                    else if (this.RegisterType == RegisterType.BindPhone)
                    {
                        string username_tmp = this.Username;
                        if (!SecurityManager.LeaglPhone(Username)) { throw new System.Exception(DialogContentMessage.PhoneFormatError); }
                        if (!SecurityManager.LegalVerificationCode(VerificationCode)) { throw new System.Exception(DialogContentMessage.VerificationCodeFormatError); }
                        ResponseModel<CheckPhoneVerificationCodeModel> responseCheckPhoneVerificationCode = WebService.CheckPhoneVerificationCode(DDIC.Read<string>(EKey.DialingCode), Username, VerificationCode, 3);
                        if (responseCheckPhoneVerificationCode.Code != 0) { throw new System.Exception(responseCheckPhoneVerificationCode.Msg); }
                        // Binding sends the WechatId read from DDIC instead of a password,
                        // together with the check result's Id.
                        ResponseModel<LoginModel> responseBindPhone = WebService.BindPhone(DDIC.Read<string>(EKey.DialingCode), username_tmp, DDIC.Read<int>(EKey.WechatId), responseCheckPhoneVerificationCode.Data.Id);
                        if (responseBindPhone.Code != 0) { throw new System.Exception(responseBindPhone.Msg); }
                        // A successful bind counts as a login: the returned data is broadcast,
                        // which starts the heartbeat in MainViewModel, and the return skips the
                        // password login below.
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(responseBindPhone.Data, MessengerToken.LoginSuccessfully);
                        return;
                    }

                    // Reached after phone registration and also for any other RegisterType, which
                    // goes straight to logging in with whatever credentials DDIC holds.
                    try
                    {
                        ResponseModel<LoginModel> response = WebService.PasswordLogin(DDIC.Read<string>(EKey.Username), DDIC.Read<string>(EKey.Password));
                        if (response.Code != 0)
                        {
                            throw new System.Exception(response.Msg);
                        }
                        else
                        {
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(response.Data, MessengerToken.LoginSuccessfully);
                        }
                    }
                    catch
                    {
                        // Any login failure, including a non-zero server code, is not shown; the
                        // user is sent to the login page instead.
                        Messenger.Default.Send<object>(ApplicationPageType.Login, MessengerToken.ChangeToOtherWindowPageCommand);
                    }
                }
                catch (System.Exception ex)
                {
                    // Validation, verification and registration errors from either branch end here
                    // as an error dialog; the inner login failure never reaches it.
                    DialogManager.Show(ex.Message, OldResources.Common.DIalogWnd_Error, null);
                }
            });
        }
    }
}
