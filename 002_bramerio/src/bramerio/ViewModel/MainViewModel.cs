/*
 * Coordinates the main window's application-level actions: exit, logout, restoring the window,
 * opening settings and the support page. Commands bound from the view and messages from other view
 * models funnel into the same private handlers, so exit and logout behave the same whichever path
 * triggers them. A heartbeat service is created with the view model and is started and stopped
 * only through the LoginSuccessfully and LogoutSuccessfully messages, including the one this class
 * sends itself during logout. Exit unloads the IPKernel when it is loaded, broadcasts save and
 * shutdown messages, then terminates the process.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using IPLib;
using System;
using System.Windows;
using System.Windows.Input;

namespace bramerio
{

    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// 心跳包
        /// </summary>
        public Heartbeat HeartbeatService { get; set; }

        /// <summary>
        /// 程序退出
        /// </summary>
        public System.Windows.Input.ICommand ExitAppCommand { get; set; }

        /// <summary>
        /// 加载命令
        /// </summary>
        public System.Windows.Input.ICommand LoadedCommand { get; set; }

        /// <summary>
        /// 注销
        /// </summary>
        public System.Windows.Input.ICommand LogoutCommand { get; set; }

        public MainViewModel()
            : base()
        {
            ExitAppCommand = new GalaSoft.MvvmLight.Command.RelayCommand<object>(ExitAppCommandExcute);
            LoadedCommand = new GalaSoft.MvvmLight.Command.RelayCommand(LoadedCommandExcute);
            LogoutCommand = new GalaSoft.MvvmLight.Command.RelayCommand(LogoutCommandExcute);
            ShowMainWindowCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ShowMainWindowCommandExcute);
            SettingCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SettingCommandExcute);
            CustomerServicesCommand = new GalaSoft.MvvmLight.Command.RelayCommand(CustomerServicesCommandExcute);

            HeartbeatService = new Heartbeat();

            //关闭程序
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, MessengerToken.ExitApp, ExitAppCommandExcute);
            //登录
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, MessengerToken.LogoutCommand, (sender) => this.LogoutCommandExcute());
            // The heartbeat runs only between a login success message and a logout success
            // message; LogoutCommandExcute sends the latter, so logging out stops it.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, MessengerToken.LoginSuccessfully, (sender) => { this.HeartbeatService.Start(); });
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, MessengerToken.LogoutSuccessfully, (sender) => { this.HeartbeatService.Stop(); });
        }

        private void LoadedCommandExcute()
        {
        }

        /// <summary>
        /// 程序退出
        /// </summary>
        private void ExitAppCommandExcute(object value)
        {
            // UnLoad is called only when the kernel reports it is loaded, so exiting before
            // anything was loaded skips it.
            if (IPKernel.IsLoaded)
            {
                IPKernel.UnLoad();
            }
            // MvvmLight's Send delivers to registered handlers synchronously, so listeners for
            // SaveParameter and EnvironmentExit run before Environment.Exit ends the process; work
            // they defer may not run.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((object)null, MessengerToken.SaveParameter);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((object)null, MessengerToken.EnvironmentExit);
            // The exit code is -1 on every path through this method.
            System.Environment.Exit(-1);
        }
        /// <summary>
        /// 注销
        /// </summary>
        private void LogoutCommandExcute()
        {
            // Logout is refused while an acceleration is still launching; the user gets a prompt
            // dialog and nothing else changes.
            if (CommonServiceLocator.ServiceLocator.Current.GetInstance<AccelerationViewModel>().State == AccelerationState.Launching)
            {
                DialogManager.Show(MessengerToken.FastLogountError, OldResources.Common.DIalogWnd_Prompt, null);
                return;
            }
            if (IPLib.IPKernel.IsLoaded)
            {
                // An acceleration that is loaded is asked to stop before the session state
                // changes.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((object)null, MessengerToken.FastStopAcceleration);
            }
            // Order: the window is restored, the heartbeat stops via LogoutSuccessfully, then the
            // shell is told to switch to the login page.
            WindowUtil.Normal(Default.Title);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((object)null, MessengerToken.LogoutSuccessfully);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(ApplicationPageType.Login, MessengerToken.ChangeToOtherWindowPageCommand);
        }

        /// <summary>
        /// 返回主窗口
        /// </summary>
        public System.Windows.Input.ICommand ShowMainWindowCommand { get; set; }
        private void ShowMainWindowCommandExcute()
        {
            WindowUtil.Normal(Default.Title);
        }

        /// <summary>
        /// 跳转到设置窗口
        /// </summary>
        public System.Windows.Input.ICommand SettingCommand { get; set; }
        private void SettingCommandExcute()
        {
            WindowUtil.Normal(Default.Title);
            // Settings opens as a new window tied to the main window, which is restored first.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(WindowType.Setting, MessengerToken.CreateNewWindowWithMainWindow);
        }

        /// <summary>
        /// 客服中心
        /// </summary>
        public ICommand CustomerServicesCommand { get; set; }
        private void CustomerServicesCommandExcute()
        {
            BrowserHelper.OpenStaticUrl("https://support.vendor.example/zh-hans/");
        }
    }
}
