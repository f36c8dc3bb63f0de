/*
 * Holds the main window's state as bindable properties raised through MvvmLight's Set, and keeps
 * that state in step with the DDIC store. The constructor sets defaults, builds the RelayCommands
 * and registers Messenger handlers. Through these handlers other view models can switch page,
 * acceleration pattern or line, flip IsLogin, or ask for a save without holding a reference to
 * this object. LoadedCommand replaces the defaults with values read from DDIC after LoadFromLocal,
 * then repairs an unknown pattern or an unusable line. UnloadedCommand writes the values back and
 * calls SaveToLocal; the SaveParameter message runs it as well.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace bramerio
{
    /// <summary>
    /// 主界面的ViewModel
    /// 
    /// </summary>
    public class ApplicationViewModel : ViewModelBase
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 当前页面类型
        /// </summary>
        private ApplicationPageType _WindowCurrentPage;
        /// <summary>
        /// Changed by ChangeToOtherWindowPageCommandExcute, either from the command or from the
        /// ChangeToOtherWindowPageCommand message; Set raises PropertyChanged only when the value
        /// actually differs.
        /// </summary>
        public ApplicationPageType WindowCurrentPage
        {
            get { return _WindowCurrentPage; }
            set { Set<ApplicationPageType>(() => WindowCurrentPage, ref _WindowCurrentPage, value); }
        }

        /// <summary>
        /// 是否已经登录
        /// </summary>
        private bool _IsLogin;
        public bool IsLogin
        {
            get { return _IsLogin; }
            set { Set<bool>(() => IsLogin, ref _IsLogin, value); }
        }
        /// <summary>
        /// 是否自动启动
        /// </summary>
        private bool _IsAutoStart;
        public bool IsAutoStart
        {
            get { return _IsAutoStart; }
            set { Set<bool>(() => IsAutoStart, ref _IsAutoStart, value); }
        }
        /// <summary>
        /// 是否自动登录
        /// </summary>
        private bool _IsAutoLogin;
        public bool IsAutoLogin
        {
            get { return _IsAutoLogin; }
            set { Set<bool>(() => IsAutoLogin, ref _IsAutoLogin, value); }
        }

        /// <summary>
        /// 是否记住密码
        /// </summary>
        private bool _IsRememberPassword;
        public bool IsRememberPassword
        {
            get { return _IsRememberPassword; }
            set { Set<bool>(() => IsRememberPassword, ref _IsRememberPassword, value); }
        }

        /// <summary>
        /// 关闭窗口时的操作
        /// </summary>
        private CloseWindowType _CloseWindowType;
        public CloseWindowType CloseWindowType
        {
            get { return _CloseWindowType; }
            set
            {
                // The DDIC write below runs on every assignment, even when Set finds no change.
                // The stored value therefore follows the property at once instead of waiting for
                // UnloadedCommandExcute, and the assignment in LoadedCommandExcute writes the
                // value it just read straight back.
                Set<CloseWindowType>(() => CloseWindowType, ref _CloseWindowType, value);
                DDIC.Write(EKey.CloseWindowOperation, value);
            }
        }

        /// <summary>
        /// 再次关闭时是否要提示
        /// </summary>
        private bool _CloseWindowIsHint;
        public bool CloseWindowIsHint
        {
            get { return _CloseWindowIsHint; }
            set
            {
                // Same pattern as CloseWindowType: every assignment is also written to DDIC
                // immediately.
                Set<bool>(() => CloseWindowIsHint, ref _CloseWindowIsHint, value);
                DDIC.Write(EKey.CloseWindowIsHint, value);
            }
        }

        /// <summary>
        /// 当前加速模式icon
        /// </summary>
        private AccelerationPatternType _CurrentAccelerationPattern;
        public AccelerationPatternType CurrentAccelerationPattern
        {
            get { return _CurrentAccelerationPattern; }
            set { Set<AccelerationPatternType>(() => CurrentAccelerationPattern, ref _CurrentAccelerationPattern, value); }
        }

        /// <summary>
        /// 当前加速线路
        /// </summary>
        private LineItemViewModel _CurrentAccelerationLineItem;
        /// <summary>
        /// Id -1 and Id -2 mark the default lines built in this class; Id -2 is the game line, and
        /// selecting it sets IsGameModel.
        /// </summary>
        public LineItemViewModel CurrentAccelerationLineItem
        {
            get { return _CurrentAccelerationLineItem; }
            set { Set<LineItemViewModel>(() => CurrentAccelerationLineItem, ref _CurrentAccelerationLineItem, value); }
        }

        /// <summary>
        /// 是否同意协议
        /// </summary>
        private bool _IsAgreeAgreement;
        public bool IsAgreeAgreement
        {
            get { return _IsAgreeAgreement; }
            set { Set<bool>(() => IsAgreeAgreement, ref _IsAgreeAgreement, value); }
        }

        /// <summary>
        /// 加速邀请服务是否突出显示
        /// </summary>
        private bool _HighlightInvitationService;
        public bool HighlightInvitationService
        {
            get { return _HighlightInvitationService; }
            set { Set<bool>(() => HighlightInvitationService, ref _HighlightInvitationService, value); }
        }


        #region Command
        /// <summary>
        /// 当前窗口加载时处理
        /// </summary>
        public ICommand LoadedCommand { get; set; }

        /// <summary>
        /// 当前窗口关闭时处理
        /// </summary>
        public ICommand UnloadedCommand { get; set; }

        /// <summary>
        /// 更改弹出的页面
        /// </summary>
        public ICommand ChangeToOtherWindowPageCommand { get; set; }

        /// <summary>
        /// 切换当前加速模式
        /// </summary>
        public ICommand ChangeCurrentAccelerationPatternCommand { get; set; }

        /// <summary>
        /// 切换当前加速线路
        /// </summary>
        public ICommand ChangeCurrentAccelerationLineItemCommand { get; set; }
        /// <summary>
        /// 同意协议
        /// </summary>
        public ICommand AgreeAgreementCommand { get; set; }
        /// <summary>
        /// 取消同意协议
        /// </summary>
        public ICommand CancelAgreeAgreementCommand { get; set; }
        #endregion


        /// <summary>
        /// These values apply only until LoadedCommandExcute reads stored settings. Each Messenger
        /// token is bound to the same method as the matching command, so a message and a button
        /// press take the same path.
        /// </summary>
        public ApplicationViewModel()
        {
            Version = Default.FullVersion;

            WindowCurrentPage = ApplicationPageType.Startup;
            IsAutoStart = true;
            IsAutoLogin = true;
            CurrentAccelerationPattern = AccelerationPatternType.Apps;
            IsAgreeAgreement = true;
            HighlightInvitationService = true;

            LoadedCommand = new RelayCommand(LoadedCommandExcute);
            UnloadedCommand = new RelayCommand(UnloadedCommandExcute);
            ChangeToOtherWindowPageCommand = new RelayCommand<object>(ChangeToOtherWindowPageCommandExcute);
            ChangeCurrentAccelerationPatternCommand = new RelayCommand<object>(ChangeCurrentAccelerationPatternCommandExcute);
            ChangeCurrentAccelerationLineItemCommand = new RelayCommand<object>(ChangeCurrentAccelerationLineItemCommandExcute);
            AgreeAgreementCommand = new RelayCommand<object>(AgreeAgreementCommandExcute);
            CancelAgreeAgreementCommand = new RelayCommand(CancelAgreeAgreementCommandExcute);

            // Handled only for LoginModel payloads; it refreshes the current line's entrance after
            // login.
            Messenger.Default.Register<object>(this, MessengerToken.UpdateCurrentLineItemCommand, UpdateCurrentLineItemCommandExcute);
            Messenger.Default.Register<object>(this, MessengerToken.ChangeCurrentAccelerationPatternCommand, ChangeCurrentAccelerationPatternCommandExcute);
            Messenger.Default.Register<object>(this, MessengerToken.ChangeToOtherWindowPageCommand, ChangeToOtherWindowPageCommandExcute);
            Messenger.Default.Register<object>(this, MessengerToken.ChangeCurrentAccelerationLineItemCommand, ChangeCurrentAccelerationLineItemCommandExcute);
            Messenger.Default.Register<object>(this, MessengerToken.LoginSuccessfully, v => { this.IsLogin = true; });
            Messenger.Default.Register<object>(this, MessengerToken.LogoutSuccessfully, v => { this.IsLogin = false; });
            // Runs the same write-and-save path as closing the window, so settings can be saved
            // while the window stays open.
            Messenger.Default.Register<object>(this, MessengerToken.SaveParameter, v => { UnloadedCommandExcute(); });
        }

        /// <summary>
        /// 当前窗口加载时处理
        /// </summary>
        private void LoadedCommandExcute()
        {
            // Must run before the Read calls below so that they see the values loaded for the keys
            // in NeedSaveLocalKeys.
            DDIC.LoadFromLocal(EKey.NeedSaveLocalKeys);

            IsAutoLogin = DDIC.Read<bool>(EKey.IsAutoLogin);
            IsAutoStart = DDIC.Read<bool>(EKey.IsAutoStart);
            IsAgreeAgreement = DDIC.Read<bool>(EKey.IsAgreeAgreement);

            // Going through the setter, this assignment also writes the value back to DDIC.
            CloseWindowType = DDIC.Read<CloseWindowType>(EKey.CloseWindowOperation);
            CurrentAccelerationLineItem = DDIC.Read<LineItemViewModel>(EKey.CurrentAccelerationLineItem);
            CurrentAccelerationPattern = DDIC.Read<AccelerationPatternType>(EKey.CurrentAccelerationPattern);
            CloseWindowIsHint = DDIC.Read<bool>(EKey.CloseWindowIsHint);
            IsRememberPassword = DDIC.Read<bool>(EKey.IsRememberPassword);
            HighlightInvitationService = DDIC.Read<bool>(EKey.HighlightInvitationService);

            // Only Apps and Home are accepted. Any other stored value becomes Home, not the
            // constructor's Apps default.
            if (CurrentAccelerationPattern != AccelerationPatternType.Apps &&
                CurrentAccelerationPattern != AccelerationPatternType.Home)
            {
                CurrentAccelerationPattern = AccelerationPatternType.Home;
            }

            // A line without EntranceServer is treated as unusable. The replacement is the movie
            // default (Id -1, MovieAuto), or the game default (Id -2, GameAuto) when IsGameModel
            // is true. ChangeCurrentAccelerationLineItemCommandExcute keeps IsGameModel in step
            // with the selection, so the last chosen kind survives a restart.
            if (CurrentAccelerationLineItem == null || CurrentAccelerationLineItem.EntranceServer == null)
            {
                int id = -1;
                string Name = "智能影视";
                LineType linetype = LineType.MovieAuto;
                if (DDIC.Read<bool>(EKey.IsGameModel))
                {
                    id = -2;
                    Name = "游戏加速";
                    linetype = LineType.GameAuto;
                }
                CurrentAccelerationLineItem = new LineItemViewModel()
                {
                    SignalStatus = SignalStatus.Good,
                    ServerLoadStatus = ServerLoadStatus.Low,
                    LineType = linetype,
                    Name = Name,
                    Id = id
                };
            }
        }

        /// <summary>
        /// 当前窗口关闭时处理
        /// </summary>
        private void UnloadedCommandExcute()
        {
            // Every setting is written first, so the single SaveToLocal call at the end includes
            // all of them.
            DDIC.Write(EKey.IsAutoLogin, IsAutoLogin);
            DDIC.Write(EKey.IsAutoStart, IsAutoStart);
            DDIC.Write(EKey.CloseWindowOperation, CloseWindowType);
            DDIC.Write(EKey.CurrentAccelerationLineItem, CurrentAccelerationLineItem);
            DDIC.Write(EKey.CurrentAccelerationPattern, CurrentAccelerationPattern);
            DDIC.Write(EKey.CloseWindowIsHint, CloseWindowIsHint);
            DDIC.Write(EKey.IsAgreeAgreement, IsAgreeAgreement);
            DDIC.Write(EKey.IsRememberPassword, IsRememberPassword);
            DDIC.Write(EKey.HighlightInvitationService, HighlightInvitationService);
            // When passwords are not remembered, the stored password is overwritten with an empty
            // string before saving, so it does not outlive the session.
            if (!IsRememberPassword)
            {
                DDIC.Write(EKey.Password, "");
            }
            // Must stay last; writes made after it would not be part of this save.
            DDIC.SaveToLocal(EKey.NeedSaveLocalKeys);
        }
        //==============================================================================
        #region Command

        /// <summary>
        /// 切换其他界面
        /// </summary>
        /// <param name="value"></param>
        private void ChangeToOtherWindowPageCommandExcute(object value)
        {

            ApplicationPageType page;
            // Payloads of any other type, including null or a string, are ignored and the page
            // stays unchanged.
            if (value is ApplicationPageType)
            {
                page = (ApplicationPageType)value;
            }
            else
            {
                return;
            }
            WindowCurrentPage = page;
            //切换菜单框时，发个命令收起菜单框，以免用户误点
            Messenger.Default.Send<object>(null, MessengerToken.CloseWindowMenu);
        }
        /// <summary>
        /// 切换当前加速模式
        /// </summary>
        /// <param name="value"></param>
        private void ChangeCurrentAccelerationPatternCommandExcute(object value)
        {

            AccelerationPatternType model;
            // The type check works like the page switch: only an AccelerationPatternType changes
            // the pattern, and anything else is silently ignored.
            if (value is AccelerationPatternType)
            {
                model = (AccelerationPatternType)value;
            }
            else
            {
                return;
            }
            CurrentAccelerationPattern = model;
        }
        /// <summary>
        /// 切换当前加速线路
        /// </summary>
        /// <param name="value"></param>
        private void ChangeCurrentAccelerationLineItemCommandExcute(object value)
        {

            // The as-cast turns a wrong payload type into null, which is ignored like a missing
            // one.
            LineItemViewModel model = value as LineItemViewModel;
            if (model == null)
            {
                return;
            }

            CurrentAccelerationLineItem = model;

            // Example: choosing the Id -2 line stores IsGameModel true; any other Id, including
            // -1, stores false. LoadedCommandExcute reads this flag to pick its default line.
            if (CurrentAccelerationLineItem.Id == -2)
            {
                DDIC.Write(EKey.IsGameModel, true);
            }
            else
            {
                DDIC.Write(EKey.IsGameModel, false);
            }
        }

        /// <summary>
        /// 改变当前线路模型
        /// </summary>
        /// <param name="value"></param>
        private void UpdateCurrentLineItemCommandExcute(object value)
        {
            if (!(value is LoginModel))
            {
                //目前只支持登录后的刷新
                return;
            }

            // MovieAuto and Null lines are left as they are. Any other type goes on to look up its
            // entrance in the group info.
            if (CurrentAccelerationLineItem.LineType == LineType.Null || CurrentAccelerationLineItem.LineType == LineType.MovieAuto)
            {
                return;
            }
            // Walks every group's Paths and stops at the first path whose Pid equals the line's
            // Id, copying its Entrance. For example, a line with Id 7 takes the Entrance of the
            // first path with Pid 7. If nothing matches, the line is replaced by the Id -1 movie
            // default, whatever IsGameModel holds.
            PathGroupModel[] groupInfo = DDIC.Read<PathGroupModel[]>(EKey.GroupInfo);

            foreach (PathGroupModel pgm in groupInfo)
            {
                foreach (PathModel p in pgm.Paths)
                {
                    if (CurrentAccelerationLineItem.Id == p.Pid)
                    {
                        CurrentAccelerationLineItem.EntranceServer = p.Entrance;
                        return;
                    }
                }
            }

            //找不到了就改回默认线路
            CurrentAccelerationLineItem = new LineItemViewModel()
            {
                SignalStatus = SignalStatus.Good,
                ServerLoadStatus = ServerLoadStatus.Low,
                LineType = LineType.MovieAuto,
                Name = "智能影视",
                Id = -1
            };
        }



        /// <summary>
        /// 同意协议
        /// </summary>
        private void AgreeAgreementCommandExcute(object value)
        {
            // The dialog passes itself as the parameter. Agreement is recorded before the window
            // closes, so code that runs after ShowDialog sees true.
            Window w = value as Window;
            if (w == null)
            {
                return;
            }
            this.IsAgreeAgreement = true;
            w.Close();
        }

        /// <summary>
        /// 取消同意协议
        /// </summary>
        private void CancelAgreeAgreementCommandExcute()
        {
            // Acts as a toggle. If agreement is already false, the click restores it to true.
            // Otherwise agreement is cleared and the agreement dialog is shown modally, centred on
            // the MainWindow found among the open windows. If nothing sets IsAgreeAgreement back
            // to true during the dialog, for example AgreeAgreementCommandExcute, ExitApp is sent
            // afterwards.
            if (this.IsAgreeAgreement == false)
            {
                this.IsAgreeAgreement = true;
                return;
            }
            this.IsAgreeAgreement = false;

            var agreementWindow = new AgreementWindow();
            agreementWindow.Owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(x => x.GetType().Equals(typeof(MainWindow)));
            agreementWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            agreementWindow.ShowDialog();

            if (this.IsAgreeAgreement == true)
            {
                return;
            }
            Messenger.Default.Send<object>(null, MessengerToken.ExitApp);
        }

        #endregion

    }
}
