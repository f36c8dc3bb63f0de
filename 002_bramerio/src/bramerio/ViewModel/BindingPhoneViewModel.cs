/*
 * Lets the user bind a phone number to the account stored under EKey.WechatId, using an SMS
 * verification code. The four bound properties hold the form state, and two RelayCommands start
 * the background work. GetVerificationCodeCommand checks the number and asks the server to send a
 * code. It also records whether a password still has to be set. BindCommand checks both inputs and
 * verifies the code with the server. It then binds the phone using the id that the check returns
 * and announces success through the Messenger.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace bramerio
{
    /// <summary>
    /// 绑定手机窗口模型
    /// </summary>
    public class BindingPhoneViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 手机号
        /// </summary>
        private string _Username;
        /// <summary>
        /// 手机号
        /// </summary>
        public string Username
        {
            get { return _Username; }
            set
            {
                // Set with a final false argument still raises PropertyChanged for the binding but
                // does not broadcast the change through the Messenger; the other properties here
                // use the same pattern.
                Set(() => Username, ref _Username, value, false);
            }
        }

        /// <summary>
        /// 验证码
        /// </summary>
        private string _VerificationCode;
        /// <summary>
        /// 验证码
        /// </summary>
        public string VerificationCode
        {
            get { return _VerificationCode; }
            set
            {
                Set(() => VerificationCode, ref _VerificationCode, value, false);
            }
        }

        /// <summary>
        /// 绑定命令是否正在执行
        /// </summary>
        private bool _BindIsRunning;
        /// <summary>
        /// 绑定命令是否正在执行
        /// </summary>
        public bool BindIsRunning
        {
            get { return _BindIsRunning; }
            set
            {
                Set(() => BindIsRunning, ref _BindIsRunning, value, false);
            }
        }

        /// <summary>
        /// 获取验证码时控制非激活状态
        /// </summary>
        private bool _IsBusy;
        /// <summary>
        /// 获取验证码时控制非激活状态
        /// </summary>
        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                Set(() => IsBusy, ref _IsBusy, value, false);
            }
        }

        private bool _IsNeedSetPassword;
        public bool IsNeedSetPassword
        {
            get { return _IsNeedSetPassword; }
            // This setter writes the field directly and raises no PropertyChanged, so a binding
            // sees a new value only when it reads the property again.
            set { _IsNeedSetPassword = value; }
        }

        public BindingPhoneViewModel()
            : base()
        {
            // Neither RelayCommand is given a CanExecute predicate, so both always report that
            // they can run.
            BindCommand = new GalaSoft.MvvmLight.Command.RelayCommand(BindCommandExcute);
            GetVerificationCodeCommand = new GalaSoft.MvvmLight.Command.RelayCommand(GetVerificationCodeCommandExcute);
        }

        /// <summary>
        /// 绑定命令
        /// </summary>
        public ICommand BindCommand { get; set; }

        private void BindCommandExcute()
        {
            // The handler returns at once; validation and both web calls run on a thread-pool
            // task, with BindIsRunning handed to RunCommand as a property expression.
            Task.Factory.StartNew(() =>
            {
                ViewModelBaseHelper.RunCommand(this, () => BindIsRunning, () =>
                {
                    try
                    {
                        // This snapshot of Username is what the bind call sends, while the
                        // validation and the code check below read the property itself.
                        string username = Username;
                        //异常处理
                        if (!SecurityManager.LeaglPhone(Username))
                        {
                            throw new System.Exception(DialogContentMessage.PhoneFormatError);
                        }
                        if (!SecurityManager.LegalVerificationCode(VerificationCode))
                        {
                            throw new System.Exception(DialogContentMessage.VerificationCodeFormatError);
                        }
                                                
                        // The code check has to succeed before binding, because BindPhone needs
                        // checkResp.Data.Id; a non-zero Code stops the flow and shows the server's
                        // Msg.
                        var checkResp = WebService.CheckPhoneVerificationCode(DDIC.Read<string>(EKey.DialingCode), Username, VerificationCode, 3);
                        if (checkResp.Code != 0)
                        {
                            throw new System.Exception(checkResp.Msg);
                        }

                        // 进行绑定
                        var respModel = WebService.BindPhone(DDIC.Read<string>(EKey.DialingCode), username, DDIC.Read<int>(EKey.WechatId), checkResp.Data.Id);
                        if (respModel.Code != 0)
                        {
                            throw new System.Exception(respModel.Msg);
                        }

                        //发送消息
                        Messenger.Default.Send<object>(respModel.Data, MessengerToken.LoginSuccessfully);
                    }
                    catch (System.Exception ex)
                    {
                        // Every failure ends here, whether it is a bad format, a non-zero server
                        // code or an exception from a call, and it is shown as a dialog rather
                        // than rethrown.
                        DialogManager.Show(ex.Message, "提示", null);
                    }
                });
            });
        }


        /// <summary>
        /// 获取验证码命令
        /// </summary>
        public ICommand GetVerificationCodeCommand { get; set; }

        private void GetVerificationCodeCommandExcute()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (!SecurityManager.LeaglPhone(Username))
                    {
                        throw new System.Exception(DialogContentMessage.PhoneFormatError);
                    }
                    var resp = WebService.GetPhoneVerificationCode(DDIC.Read<string>(EKey.DialingCode), Username, 3);
                    if (resp.Code != 0)
                    {
                        throw new System.Exception(resp.Msg);
                    }
                    // A successful response may carry no Data; in that case IsNeedSetPassword
                    // keeps its previous value.
                    if (resp.Data != null)
                    {
                        IsNeedSetPassword = resp.Data.IsNeedPassword;
                    }
                }
                catch (System.Exception ex)
                {
                    // IsBusy is cleared only on the failure path, before the error dialog is
                    // shown.
                    IsBusy = false;
                    DialogManager.Show(ex.Message, "出错", null);
                }
            });
        }
    }
}
