/*
 * Drives a two-button dialog window. Callers set Title, Content and DialogType, and the view fires
 * LoadedCommand with its Window. The handler stores that window and fills the button captions
 * according to the type. Either button command closes the stored window and records a
 * DialogResultType chosen from DialogType. For the Web type the switch leaves the captions as they
 * were assigned. Each button also runs its WebButton action, which either opens a URL or sends a
 * recharge message through the MvvmLight messenger.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;

namespace bramerio
{
    public class DialogViewModel : ViewModelBase
    {
        string _Title;
        public string Title
        {
            get { return _Title; }
            set { Set(() => Title, ref _Title, value); }
        }
        string _Content;
        public string Content
        {
            get { return _Content; }
            set { Set(() => Content, ref _Content, value); }
        }
        /// <summary>
        /// DialogType, DialogResult and the two WebButton properties do not raise PropertyChanged,
        /// so changes to them are not pushed to bindings. DialogType must be set before
        /// LoadedCommand runs, because the captions are chosen from it at that point.
        /// </summary>
        DialogType _DialogType;
        public DialogType DialogType
        {
            get { return _DialogType; }
            set { _DialogType = value; }
        }
        DialogResultType _DialogResult;
        public DialogResultType DialogResult
        {
            get { return _DialogResult; }
            set { _DialogResult = value; }
        }
        string _LeftButtonContent;
        public string LeftButtonContent
        {
            get { return _LeftButtonContent; }
            set { Set(() => LeftButtonContent, ref _LeftButtonContent, value); }
        }
        string _RightButtonContent;
        public string RightButtonContent
        {
            get { return _RightButtonContent; }
            set { Set(() => RightButtonContent, ref _RightButtonContent, value); }
        }
        WebButton _WebLeftButton;
        public WebButton WebLeftButton
        {
            get { return _WebLeftButton; }
            set { _WebLeftButton = value; }
        }
        WebButton _WebRightButton;
        public WebButton WebRightButton
        {
            get { return _WebRightButton; }
            set { _WebRightButton = value; }
        }

        bool _IsShowDontPromptAgain;
        public bool IsShowDontPromptAgain
        {
            get { return _IsShowDontPromptAgain; }
            set { Set(() => IsShowDontPromptAgain, ref _IsShowDontPromptAgain, value); }
        }
        bool _DontPromptAgain;
        public bool DontPromptAgain
        {
            get { return _DontPromptAgain; }
            set { Set(() => DontPromptAgain, ref _DontPromptAgain, value); }
        }

        /// <summary>
        /// Set only by LoadedCommandExcute. It stays null if the view never passes a Window.
        /// </summary>
        Window mWindow { get; set; }
        public DialogViewModel()
        {
            // Captions start empty rather than null, so a type that sets only one caption, or
            // none, shows blank text for the rest.
            _LeftButtonContent = "";
            _RightButtonContent = "";
            LoadedCommand = new RelayCommand<object>(LoadedCommandExcute);
            RightButtonCommand = new RelayCommand(RightButtonCommandExcute);
            LeftButtonCommand = new RelayCommand(LeftButtonCommandExcute);
        }
        
        public ICommand LoadedCommand { get; set; }
        /// <summary>
        /// Receives the command parameter from the view. Anything that is not a Window is ignored,
        /// and then neither the window nor the captions are set.
        /// </summary>
        private void LoadedCommandExcute(object value)
        {
            Window window = value as Window;
            if (window == null)
            {
                return;
            }
            mWindow = window;
            // Yes sets only the left caption, so the right one stays empty. Web and any other
            // unlisted type fall to default and keep whatever captions were assigned beforehand.
            switch (DialogType)
            {
                case DialogType.Yes:
                    LeftButtonContent = "确定";
                    break;
                case DialogType.YesCancel:
                    LeftButtonContent = "确定";
                    RightButtonContent = "取消";
                    break;
                case DialogType.PayCancel:
                    LeftButtonContent = "立即购买";
                    RightButtonContent = "取消";
                    break;
                case DialogType.PaySucessfulFail:
                    LeftButtonContent = "确认到账";
                    RightButtonContent = "重新支付";
                    break;
                case DialogType.RegisterCancel:
                    LeftButtonContent = "前往注册";
                    RightButtonContent = "取消";
                    break;
                case DialogType.SelectOtherLine:
                    LeftButtonContent = "选择其他线路";
                    RightButtonContent = "再等一会";
                    break;
                case DialogType.SolutionCancel:
                    LeftButtonContent = "查看加速方案";
                    RightButtonContent = "取消";
                    break;
                case DialogType.SolutionOpen:
                    LeftButtonContent = "查看加速方案";
                    RightButtonContent = "打开加速";
                    break;
                case DialogType.InviteFreeTime:
                    LeftButtonContent = "邀请免费";
                    RightButtonContent = "赠送包月";
                    break;
                case DialogType.InvitePay:
                    LeftButtonContent = "邀请免费";
                    RightButtonContent = "立即购买";
                    break;
                case DialogType.PayFreeTime:
                    LeftButtonContent = "立即购买";
                    RightButtonContent = "免费试用";
                    break;
                default:
                    break;
            }
        }

        public ICommand LeftButtonCommand { get; set; }
        /// <summary>
        /// Maps the type to the result of the affirmative button. For example, PayCancel gives Pay
        /// and PaySucessfulFail gives PaySucessful.
        /// </summary>
        private void LeftButtonCommandExcute()
        {
            // The null-conditional close lets the command still record a result when LoadedCommand
            // never captured a window.
            mWindow?.Close();
            switch (DialogType)
            {
                case DialogType.Yes:
                    DialogResult = DialogResultType.Yes;
                    break;
                case DialogType.YesCancel:
                    DialogResult = DialogResultType.Yes;
                    break;
                case DialogType.PayCancel:
                    DialogResult = DialogResultType.Pay;
                    break;
                case DialogType.PaySucessfulFail:
                    DialogResult = DialogResultType.PaySucessful;
                    break;
                case DialogType.RegisterCancel:
                    DialogResult = DialogResultType.Register;
                    break;
                case DialogType.InviteFreeTime:
                    DialogResult = DialogResultType.Invite;
                    break;
                case DialogType.InvitePay:
                    DialogResult = DialogResultType.Invite;
                    break;
                case DialogType.PayFreeTime:
                    DialogResult = DialogResultType.Pay;
                    break;
                // Unlisted types, including SelectOtherLine, SolutionCancel, SolutionOpen and Web,
                // record Yes for the left button.
                default:
                    DialogResult = DialogResultType.Yes;
                    break;
            }
            // Web dialogs also run the left WebButton action, after DialogResult has been set to
            // Yes.
            if (DialogType == DialogType.Web)
            {
                WebButtonClick(WebLeftButton);
            }
        }

        public ICommand RightButtonCommand { get; set; }
        /// <summary>
        /// Cancel is the baseline result. The later switch overrides it for the three types whose
        /// right button has its own meaning; for example, InvitePay gives Pay and PayFreeTime gives
        /// FreeTime.
        /// </summary>
        private void RightButtonCommandExcute()
        {
            mWindow?.Close();
            DialogResult = DialogResultType.Cancel;
            // Web dialogs run the right WebButton action while DialogResult stays Cancel.
            if (DialogType == DialogType.Web)
            {
                WebButtonClick(WebRightButton);
            }
            switch (DialogType)
            {
                case DialogType.InviteFreeTime:
                    DialogResult = DialogResultType.FreeTime;
                    break;
                case DialogType.InvitePay:
                    DialogResult = DialogResultType.Pay;
                    break;
                case DialogType.PayFreeTime:
                    DialogResult = DialogResultType.FreeTime;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Dispatches a WebButton by its ActionType. Only JumpURL and TopUp act here, and every
        /// other case just breaks.
        /// </summary>
        private void WebButtonClick(WebButton webButton)
        {
            //LinkType类型：【0：链接 1：充值 2：复制 3：退出登录 4: 退出app  5：停止测速 6：取消】
            switch (webButton.ActionType)
            {
                case WebButtonType.JumpURL:
                    BrowserHelper.OpenStaticUrl(webButton.Url);
                    break;
                case WebButtonType.TopUp:
                    // Recharge is not handled in this class: a null payload is broadcast on the
                    // RechargeCommandyCommand token for any recipient registered on it.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, MessengerToken.RechargeCommandyCommand);
                    break;
                case WebButtonType.Copy:
                    break;
                case WebButtonType.Logout:
                    break;
                case WebButtonType.ExitAPP:
                    break;
                case WebButtonType.StopSpeed:
                    break;
                case WebButtonType.Cancel:
                    break;
                default:
                    break;
            }
        }
    }
}
