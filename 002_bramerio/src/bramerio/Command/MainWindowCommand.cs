/*
 * Holds the window-level commands that the main shell binds to as RelayCommand properties:
 * dragging, closing and minimizing a window passed as the command parameter, opening modal child
 * windows over the main window, opening URLs in the default browser, a recharge flow, back
 * navigation and the invitation window. The constructor creates every command, so it must run
 * before any binding uses them. It also registers two Messenger tokens so other code can trigger
 * window creation or recharge without holding this object. Page switches are not handled here but
 * sent as messages on ChangeToOtherWindowPageCommand.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Forms = System.Windows.Forms;

namespace bramerio
{
    /// <summary>
    /// Each private ...Excute method is wrapped by the command of the matching name in the
    /// constructor; parameterized ones silently ignore a parameter of the wrong type.
    /// </summary>
    public class CommandManager
    {
        /// <summary>
        /// WindowMoveWithMouseCommand
        /// </summary>
        public ICommand WindowMoveWithMouseCommand { get; set; }

        private void WindowMoveWithMouseCommandExcute(object value)
        {
            if (!(value is Window window)) return;

            try
            {
                // DragMove throws unless the left mouse button is down, so the empty catch keeps a
                // command raised by another gesture from crashing the app.
                window.DragMove();
            }
            catch { }
        }

        /// <summary>
        /// WindowCloseControlCommand
        /// </summary>
        public ICommand WindowCloseControlCommand { get; set; }

        /// <summary>
        ///  关闭窗口
        /// </summary>
        /// <param name="value"></param>
        private void WindowCloseControlCommandExcute(object value)
        {
            if (!(value is Window window)) return;

            window.Close();
        }

        /// <summary>
        /// WindowMinimumControl
        /// </summary>
        public ICommand WindowMinimumControlCommand { get; set; }

        private void WindowMinimumControlCommandExcute(object value)
        {
            if (!(value is Window window)) return;

            window.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// CreateNewWindowWithMainWindow, maybe can use parent interface
        /// </summary>
        public ICommand CreateNewWindowWithMainWindow { get; set; }

        /// <summary>
        /// 通过View打开新窗口，显示指定页面
        /// </summary>
        /// <param name="value"></param>
        private void CreateNewWindowWithMainWindowExcute(object value)
        {
            // The parameter must be a boxed WindowType value, whether it comes from a binding or
            // from the messenger registration below.
            if (!(value is WindowType windowType)) return;

            try
            {
                // Any exception from restoring the title window is ignored so the new window can
                // still open.
                WindowUtil.Normal(Default.Title);
            }
            catch { }

            // Matches the exact MainWindow type, not subclasses; when no such window is open, no
            // window is created.
            Window focusWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(x => x.GetType().Equals(typeof(MainWindow)));
            if (focusWindow == null) return;

            Window window = null;

            // The Setting case sends a message and returns before the Owner and ShowDialog steps,
            // since that page lives inside the main window.
            if (windowType == WindowType.PlaceOfOwnership)
            {
                window = new PlaceOfOwnershipWindow();
                // Only this window gets its view model assigned here; the others are created
                // without a DataContext.
                window.DataContext = new PlaceOfOwnershipViewModel();
            }
            else if (windowType == WindowType.HelpAnnouncement)
            {
                window = new HelpAnnouncementWindow();
            }
            else if (windowType == WindowType.ImportDesktopApplications)
            {
                window = new ImportDesktopApplicationsWindow();
            }
            else if (windowType == WindowType.OnlineService)
            {
                window = new CustomerWindow();
            }
            else if (windowType == WindowType.Setting)
            {
                // 设置在主窗口的页面里
                Messenger.Default.Send<object>(ApplicationPageType.Setting, MessengerToken.ChangeToOtherWindowPageCommand);
                return;
            }

            // Owner plus CenterOwner centers the dialog over the main window, and ShowDialog
            // blocks here until the user closes it.
            window.Owner = focusWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            window.ShowDialog();
        }

        public ICommand DefaultBrowserOpenUrlCommand { get; set; }
        private void DefaultBrowserOpenUrlCommandExcute(string url)
        {
            BrowserHelper.OpenStaticUrl(url);
        }

        public ICommand RechargeCommandyCommand { get; set; }

        /// <summary>
        /// Opens the payment page with the auto-login fragment appended, then queues a confirmation
        /// dialog through BeginInvoke so it runs after the current dispatcher work; only a
        /// PaySucessful answer triggers a user-info refresh.
        /// </summary>
        private void RechargeCommandyCommandExcute()
        {
             //充值自动登录
            DefaultBrowserOpenUrlCommandExcute(Default.PayDomain + "renewal?_from=bramerio" + CommandManager.AutoLoginPostfix());

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (DialogManager.UIShowDialog("充值完成了吗？", "在网页上付款没完成可点击重新支付", DialogType.PaySucessfulFail, null) == DialogResultType.PaySucessful)
                {
                    // The payload is null; the token alone tells receivers to reload user info.
                    Messenger.Default.Send<object>(null, MessengerToken.RequestUserininfo);
                }
            }));
        }

        /// <summary>
        /// GoBackPageCommand
        /// </summary>
        public ICommand GoBackPageCommand { get; set; }

        private void GoBackPageCommandExcute()
        {
            // Pop yields Unknown when the navigation stack is empty, which makes the command a
            // no-op.
            var page = PresentPageHelper.Pop();

            // 导航栈上没页面可退
            if (page == ApplicationPageType.Unknown) return;

            Messenger.Default.Send<object>(page, MessengerToken.ChangeToOtherWindowPageCommand);
        }

        /// <summary>
        /// Builds a query fragment from the stored user: the anonymous object serializes to JSON
        /// keys uid, from (always 1) and time, which is RSA-encrypted by RSAService and
        /// URL-encoded; it starts with "&amp;" so it is appended after an existing "?", e.g.
        /// "...renewal?_from=...&amp;_auto=&lt;encoded&gt;".
        /// </summary>
        public static string AutoLoginPostfix()
        {
            UserInfoModel userinfoModel = DDIC.Read<UserInfoModel>(EKey.Userinfo);

            // 1=>网站
            var jsonObject = new
            {
                uid = userinfoModel.Uid,
                from = 1,
                time = TimerHelper.GetTimeStamp(DateTime.Now)
            };

            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObject);

            // URL编码
            return "&_auto=" + System.Web.HttpUtility.UrlEncode(RSAService.RSAEncrypt(jsonString));
        }

        public ICommand InvitationActivitiesCommand { get; set; }

        private void InvitationActivitiesCommandExcute()
        {
            // The invitation highlight on the shared ApplicationViewModel is cleared before the
            // dialog opens.
            var applicationViewModel = ServiceLocator.Current.GetInstance<ApplicationViewModel>();
            applicationViewModel.HighlightInvitationService = false;

            // The owner here is Application.Current.MainWindow rather than the type lookup used
            // for the other dialogs.
            InvitationWindow invitationWindow = new InvitationWindow()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            invitationWindow.ShowDialog();
        }

        /// <summary>
        /// 构造函数处注册外部消息
        /// </summary>
        public CommandManager()
        {
            this.WindowMoveWithMouseCommand = new RelayCommand<object>(this.WindowMoveWithMouseCommandExcute);
            this.WindowCloseControlCommand = new RelayCommand<object>(this.WindowCloseControlCommandExcute);
            this.WindowMinimumControlCommand = new RelayCommand<object>(this.WindowMinimumControlCommandExcute);
            this.CreateNewWindowWithMainWindow = new RelayCommand<object>(this.CreateNewWindowWithMainWindowExcute);
            this.DefaultBrowserOpenUrlCommand = new RelayCommand<string>(this.DefaultBrowserOpenUrlCommandExcute);
            this.RechargeCommandyCommand = new RelayCommand(RechargeCommandyCommandExcute);
            this.GoBackPageCommand = new RelayCommand(this.GoBackPageCommandExcute);
            this.InvitationActivitiesCommand = new RelayCommand(this.InvitationActivitiesCommandExcute);

            // The messenger path reuses the same handler as the bound command, so a WindowType
            // sent on this token opens the same windows.
            Messenger.Default.Register<object>(this, MessengerToken.CreateNewWindowWithMainWindow, this.CreateNewWindowWithMainWindowExcute);
            Messenger.Default.Register<object>(this, MessengerToken.RechargeCommandyCommand, sender => RechargeCommandyCommandExcute());
        }
    }
}
