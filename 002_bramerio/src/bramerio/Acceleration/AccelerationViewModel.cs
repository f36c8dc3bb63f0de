/*
 * Runs the start and stop lifecycle of a network acceleration session and exposes its state,
 * progress and time counters as bindable properties. Starting runs on a background task: it
 * measures entrance delays, asks the web service to start, builds the routing rule groups, sets
 * GlobalParameters and loads IPKernel. If the first start reply is code 3143, it refreshes the
 * stored entrances and paths and tries again. A full stop unloads the kernel and notifies the
 * server, while a fast stop only unloads. A one-second timer counts down free trial time and
 * counts accelerated seconds, and a faster timer steps a displayed progress value towards
 * ProgressValue one unit per tick. Other components can trigger stops and user-info refreshes
 * through Messenger tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IPLib;
using Timer = System.Timers.Timer;

namespace bramerio
{
    /// <summary>
    /// 加速ViewModel
    /// </summary>
    public class AccelerationViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the bindable properties. They are written from the UI thread, from
        /// background tasks and from timer callbacks, and each write goes through Set so that
        /// bindings are notified.
        /// </summary>
        private AccelerationState _State;
        private int _ProgressValue;
        private int _ReckonByTimeSeconds;
        private int _CountdownSeconds;
        private int _AccelerationBallShowProgressValue;

        /// <summary>
        /// 加速计时器
        /// </summary>
        private Timer accelerationTimeTimer;

        /// <summary>
        /// 加速状态
        /// </summary>
        public AccelerationState State
        {
            get { return _State; }
            // MvvmLight's Set raises PropertyChanged only when the new value differs from the
            // stored one.
            set { Set(ref _State, value); }
        }

        /// <summary>
        /// 进度值
        /// </summary>
        public int ProgressValue
        {
            get { return _ProgressValue; }
            // This is the target value that the ball timer climbs towards. StartAcceleration sets
            // it only to the fixed steps 0, 50, 99 and 100, so it does not measure real work.
            set { Set(ref _ProgressValue, value); }
        }

        /// <summary>
        /// 已加速秒数
        /// </summary>
        public int ReckonByTimeSeconds
        {
            get { return _ReckonByTimeSeconds; }
            // Counts seconds only while State is Started. It increases once per one-second tick
            // and is reset to 0 at each start.
            set { Set(ref _ReckonByTimeSeconds, value); }
        }

        /// <summary>
        /// 剩余免费秒数
        /// </summary>
        public int CountdownSeconds
        {
            get { return _CountdownSeconds; }
            // Remaining free seconds, loaded from the stored user info. The one-second timer
            // lowers it for trial users, and UpdateUserinfo messages reload it.
            set { Set(ref _CountdownSeconds, value); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AccelerationViewModel()
        {
            // The 1000 ms timer drives both counters. The 90 ms ball timer moves the displayed
            // value one unit per tick, so 0 to 100 takes about 9 seconds at that interval. A
            // successful start later switches it to 5 ms.
            accelerationTimeTimer = new Timer(1000);
            AccelerationBallTimeTimer = new Timer(90);
            AccelerationControlCommand = new RelayCommand(AccelerationControlCommandExcute);
            // Both stop tokens are handled here, so any component sending them can stop the
            // session without holding a reference to this view model.
            Messenger.Default.Register<object>(this, MessengerToken.StopAcceleration, (sender) =>
            {
                StopAcceleration();
            });
            Messenger.Default.Register<object>(this, MessengerToken.FastStopAcceleration, (sender) =>
            {
                FastStopAcceleration();
            });

            // With AutoReset true the Elapsed event fires again every interval. It is raised on
            // thread pool threads, not on the UI thread.
            accelerationTimeTimer.Elapsed += AccelerationTimeTimerCallBack;
            accelerationTimeTimer.AutoReset = true;
            // This value comes from whatever user info is stored when the view model is built.
            // Later changes arrive through the UpdateUserinfo registration below.
            CountdownSeconds = DDIC.Read<UserInfoModel>(EKey.Userinfo).FreeTime;

            Messenger.Default.Register<object>(this, MessengerToken.UpdateUserinfo, UpdateUserininfoHandle);

            //开启加速时间timer
            StartAccelerationTimeTimer();

            // The ball timer is wired up here but not started. Only StartAcceleration starts it,
            // and it is stopped again in that task's finally block.
            AccelerationBallTimeTimer.Elapsed += AccelerationBallShowProgressValueTimerCallBack;
            AccelerationBallTimeTimer.AutoReset = true;
        }
        #region 命令
        /// <summary>
        /// 加速控制
        /// </summary>
        public ICommand AccelerationControlCommand { get; set; }
        #endregion

        #region 命令方法
        /// <summary>
        /// 处理加速控制
        /// </summary>
        private void AccelerationControlCommandExcute()
        {
            //未开始
            if (State == AccelerationState.Unstart)
            {
                // The command only toggles between Unstart and Started. Clicks during Launching or
                // Stopping fall through both branches and do nothing.
                StartAcceleration();
            }
            else if (State == AccelerationState.Started)
            {
                StopAcceleration();
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 开始加速
        /// </summary>
        private void StartAcceleration()
        {
            // 重置当前状态
            ReckonByTimeSeconds = 0;
            // The counters are reset before the ball timer starts, so the displayed value climbs
            // from zero on every attempt.
            ProgressValue = 0;
            AccelerationBallShowProgressValue = 0;
            State = AccelerationState.Launching;
            // The interval is set back to 90 ms because a previous successful start leaves it at 5
            // ms.
            AccelerationBallTimeTimer.Interval = 90;
            AccelerationBallTimeTimer.Start();
            // 开始进行启动加速器
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The background task performs every step below. Its outcome is reported only
                    // through State, dialogs and logging, not through a returned value.
                    ProgressValue = 50;
                    LineItemViewModel lineItemViewModel = ServiceLocator.Current.GetInstance<ApplicationViewModel>().CurrentAccelerationLineItem;
                    //应用组
                    List<string> processList = new List<string>();
                    // The acceleration pattern decides three things: whether an application list
                    // is sent, whether process rules are built, and whether LOCAL_DNS is turned
                    // on.
                    AccelerationPatternType appPatternType = ServiceLocator.Current.GetInstance<ApplicationViewModel>().CurrentAccelerationPattern;
                    // 统计信息
                    UserInfoModel userInfo = DDIC.Read<UserInfoModel>(EKey.Userinfo);
                    string[] entrancs = DDIC.Read<string[]>(EKey.Entrances);
                    PortsModel ports = DDIC.Read<PortsModel>(EKey.Ports);
                    // GetEntrancesDelay blocks this task for about 4.2 seconds while it measures
                    // delays.
                    object entrancesDelay = GetEntrancesDelay();
                    ProgressValue = 99;
                    List<object> applicationList = new List<object>();
                    // Only the Apps pattern sends name and alias pairs. Other patterns send an
                    // empty array.
                    if (appPatternType == AccelerationPatternType.Apps)
                    {
                        foreach (var application in new List<AppItemModel>(DDIC.Read<AppItemModel[]>(EKey.Processes)))
                        {
                            applicationList.Add(new { name = application.Name, alias = application.NickName });
                        }
                    }

                    StartSpeedModel startSpeedModel = null;
                    // The loop makes at most two attempts. A second attempt only happens after
                    // code 3143 on the first, because every other reply breaks, returns or throws.
                    // So startSpeedModel is never null once the loop ends.
                    for (int i = 0; i < 2; i++)
                    {
                        // Delays are measured again because the 3143 branch may have replaced the
                        // stored entrances.
                        if (i != 0)
                        {
                            //再次进行下探
                            entrancesDelay = GetEntrancesDelay();
                        }
                        // MOVIE lines pass 2 and all other lines pass 1. A negative line Id is
                        // passed as the boolean argument.
                        var resp = WebService.StartSpeed(userInfo.Uid, lineItemViewModel.Id, entrancesDelay, lineItemViewModel.LineType == LineType.MOVIE ? 2 : 1, lineItemViewModel.Id < 0, DDIC.Read<KeysModel>(EKey.Keys), applicationList.ToArray());
                        //处理规则的变化
                        if (resp.Data != null && resp.Data.Rules != null && DDIC.Read<KeysModel>(EKey.Keys).RulesInfo != resp.Data.KeyRulesInfo)
                        {
                            // When the reply carries rules under a different rules key, the stored
                            // rules and key are replaced. HandleRules reads these stored rules
                            // later in the same task, so it uses the new ones.
                            var keyModel = DDIC.Read<KeysModel>(EKey.Keys);
                            keyModel.RulesInfo = resp.Data.KeyRulesInfo;
                            DDIC.Write(EKey.Rules, resp.Data.Rules);
                            DDIC.Write(EKey.Keys, keyModel);
                        }
                        //开启加速
                        if (resp.Code == 0)
                        {
                            // Code 0 is the only success, and it ends the loop with the start data
                            // kept.
                            startSpeedModel = resp.Data;
                            break;
                        }
                        else if (resp.Code == 3144 || resp.Code == 3147)
                        {
                            //显示VIP版本已经过期
                            State = AccelerationState.Unstart;
                            // Codes 3144 and 3147 reset State to Unstart and post a dialog to the
                            // UI thread. The task then returns without touching the kernel.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var isExpire = DDIC.Read<UserInfoModel>(EKey.Userinfo).IsExpire;
                                var freeTrial = DDIC.Read<UserInfoModel>(EKey.Userinfo).FreeTrial;
                                var resultType = DialogResultType.Pay;
                                // Which dialog appears depends on the stored IsExpire and
                                // FreeTrial flags. The chosen button drives the branches below.
                                if (isExpire && freeTrial)
                                {
                                    resultType = DialogManager.UIShowDialog("免费体验已结束，请您购买并充值\r\n以继续使用Gogo极速版加速服务！", "告警", DialogType.PayFreeTime);
                                }
                                else
                                {
                                    resultType = DialogManager.UIShowDialog("免费时长已使用完毕，请您充值才可以继续", "告警", DialogType.InvitePay);
                                }
                                if (resultType == DialogResultType.Pay)
                                {
                                    // The Pay choice only broadcasts a recharge request. Nothing
                                    // else happens here.
                                    Messenger.Default.Send<object>(null, MessengerToken.RechargeCommandyCommand);
                                }
                                else if (resultType == DialogResultType.FreeTime)
                                {
                                    // The FreeTime choice asks the server for free time on a
                                    // separate task, so the UI thread is not blocked.
                                    Task.Factory.StartNew(() =>
                                    {
                                        try
                                        {
                                            var usrinfo = WebService.GetFreeTime(DDIC.Read<UserInfoModel>(EKey.Userinfo).Uid);
                                            // Success needs all four conditions: code 0, user info
                                            // present, and FreeTime above zero. Only then is the
                                            // user info stored, broadcast, and acceleration
                                            // started again on the UI thread.
                                            if (usrinfo != null && usrinfo.Code == 0 && usrinfo.Data.Userinfo != null && usrinfo.Data.Userinfo.FreeTime > 0)
                                            {
                                                DDIC.Write(EKey.Userinfo, usrinfo.Data.Userinfo);
                                                Messenger.Default.Send<object>(usrinfo.Data.Userinfo, MessengerToken.UpdateUserinfo);
                                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    // FreeTime is in seconds and is shown in whole
                                                    // minutes by integer division. For example, 1800
                                                    // becomes 30 and 90 becomes 1.
                                                    DialogManager.UIShowDialog($"免费{usrinfo.Data.Userinfo.FreeTime / 60}分钟已领取成功，请您充分\r\n体验Gogo极速版", "推送消息", DialogType.Yes);
                                                    StartAcceleration();
                                                }));
                                            }
                                            else
                                            {
                                                // On failure a fresh user info request is broadcast
                                                // before the message is shown.
                                                Messenger.Default.Send<object>(null, MessengerToken.RequestUserininfo);
                                                DialogManager.Show("领取免费体验时长失败", "间谍");
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            DialogManager.Show(e.Message, "间谍");
                                        }
                                    });
                                }
                                else if (resultType == DialogResultType.Invite)
                                {
                                    // The Invite choice opens a modal invitation window, centred
                                    // over the main window.
                                    var invitationWindow = new InvitationWindow();
                                    invitationWindow.Owner = Application.Current.MainWindow;
                                    invitationWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    invitationWindow.ShowDialog();
                                }
                            }), new object[0]);
                            // Returning from inside try still runs the finally block below, so the
                            // ball timer stops. ProgressValue is left at 99.
                            return;
                        }
                        else if (resp.Code == 3143 && i == 0)
                        {
                            // Code 3143 is handled only on the first attempt. It stores any new
                            // entrances or group info together with their keys, and the loop then
                            // retries. A 3143 on the second attempt reaches the throw below.
                            var keyModel = DDIC.Read<KeysModel>(EKey.Keys);
                            //入口变化
                            if (resp.Data != null && resp.Data.KeyEntranceInfo != null && resp.Data.Entrances != null)
                            {
                                DDIC.Write(EKey.Entrances, resp.Data.Entrances);
                                keyModel.EntranceInfo = resp.Data.KeyEntranceInfo;
                            }
                            //线路变化
                            if (resp.Data != null && resp.Data.KeyPathInfo != null && resp.Data.GroupInfo != null)
                            {
                                DDIC.Write(EKey.GroupInfo, resp.Data.GroupInfo);
                                keyModel.PathInfo = resp.Data.KeyPathInfo;
                            }
                            DDIC.Write(EKey.Keys, keyModel);
                        }
                        else
                        {
                            // Any other code throws the server message. The generic catch below
                            // turns it into Unstart, a log entry and a dialog.
                            throw new Exception(resp.Msg);
                        }
                    }
                    //应用进程
                    if (appPatternType == AccelerationPatternType.Apps)
                    {
                        // The process list holds each selected application's lower-cased name and
                        // every extra process it lists. The application's own name is appended
                        // last.
                        foreach (var application in new List<AppItemModel>(DDIC.Read<AppItemModel[]>(EKey.Processes)))
                        {
                            processList.Add(application.Name.ToLower());
                            //添加副进程
                            foreach (var nick in application.ExcessAPPs)
                            {
                                processList.Add(nick.ToLower());
                            }
                        }
                        processList.Add(Define.SELF_APP_NAME);
                    }
                    // 初始化全局参数
                    LineTunnleToken movieToken = new LineTunnleToken(LineTunnelType.MOVIE, Convert.ToUInt32(userInfo.Uid), (ushort)startSpeedModel.MovieTunnel.Limit, startSpeedModel.MovieTunnel.UdpPort, startSpeedModel.MovieTunnel.TcpPort, startSpeedModel.MovieTunnel.Entrance, startSpeedModel.MovieTunnel.Transfer, startSpeedModel.MovieTunnel.Export, startSpeedModel.MovieTunnel.Pid, startSpeedModel.MovieTunnel.Dev, startSpeedModel.LostConfig.Movies);
                    // The movie and game tokens are built the same way from their own tunnel and
                    // loss settings. Limit is cast to ushort, so values above 65535 wrap around.
                    LineTunnleToken gameToken = new LineTunnleToken(LineTunnelType.GAME, Convert.ToUInt32(userInfo.Uid), (ushort)startSpeedModel.GameTunnel.Limit, startSpeedModel.GameTunnel.UdpPort, startSpeedModel.GameTunnel.TcpPort, startSpeedModel.GameTunnel.Entrance, startSpeedModel.GameTunnel.Transfer, startSpeedModel.GameTunnel.Export, startSpeedModel.GameTunnel.Pid, startSpeedModel.GameTunnel.Dev, startSpeedModel.LostConfig.Game);
                    //dns
                    string[] dns = startSpeedModel.DNSList;
                    // Outside the Apps pattern the RulesManager gets an empty process array, so
                    // only the rule groups apply.
                    if (appPatternType != AccelerationPatternType.Apps)
                    {
                        GlobalParameters.Initialization(movieToken, gameToken, new RulesManager(HandleRules(startSpeedModel), new string[]{}), dns);
                    }
                    else
                    {
                        GlobalParameters.Initialization(movieToken, gameToken, new RulesManager(HandleRules(startSpeedModel), processList.ToArray()), dns);
                    }
                    //处理模式规则
                    if (appPatternType == AccelerationPatternType.Apps)
                        GlobalParameters.LOCAL_DNS = true;
                    else
                        GlobalParameters.LOCAL_DNS = false;
                    //开启debug
                    if (startSpeedModel.Switch.EnableDebug)
                        GlobalParameters.UPLOAD_DEBUG = true;
                    else
                        GlobalParameters.UPLOAD_DEBUG = false;
                    //TCP模式
                    if (startSpeedModel.Switch.DisableTCP)
                        GlobalParameters.NO_USED_MORE_TCP = true;
                    else
                        GlobalParameters.NO_USED_MORE_TCP = false;
                    // The EnableLegend switch overrides the earlier assignments: it forces
                    // NO_USED_MORE_TCP and LOCAL_DNS to false. It must therefore stay after them.
                    IntermediateServiceHelper.Enable = false;
                    if (startSpeedModel.Switch.EnableLegend)
                    {
                        IntermediateServiceHelper.Enable = true;
                        GlobalParameters.NO_USED_MORE_TCP = false;
                        GlobalParameters.LOCAL_DNS = false;
                    }
                    // A MaxTcpConnect of 0 leaves the current MAX_TPC_CONNECT_COUNT unchanged.
                    if (startSpeedModel.MaxTcpConnect != 0)
                    {
                        GlobalParameters.MAX_TPC_CONNECT_COUNT = startSpeedModel.MaxTcpConnect;
                    }
                    // The kernel is loaded only after every global parameter above has been set.
                    IPKernel.Load();
                    ProgressValue = 100;
                    // The 5 ms interval lets the ball finish quickly. From 60 to 100 takes 40
                    // ticks, about 0.2 seconds, which fits within the one-second sleep before
                    // State becomes Started.
                    AccelerationBallTimeTimer.Interval = 5;
                    // 等待进度条完成后，将状态置为已开始
                    Thread.Sleep(1000);
                    // Setting Started also lets the one-second timer begin counting
                    // ReckonByTimeSeconds.
                    State = AccelerationState.Started;
                    //显示Daemon
                    try
                    {
                        // A failing reminder dialog is ignored, so it cannot undo a session that
                        // has already started.
                        DialogManager.ServiceRemind();
                    }
                    catch
                    {
                    }
                    //开始
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // These pings run on their own task. Any exception they raise is
                            // swallowed and never affects State.
                            var ping = new System.Net.NetworkInformation.Ping();
                            ping.Send("baidu.com", 500);
                            ping.Send("148.153.0.0/16", 500);
                            ping.Send("qq.com", 500);
                        }
                        catch
                        {
                        }
                    });
                }
                catch (KernelException kex)
                {
                    // Both catch blocks set State back to Unstart. Kernel failures get their own
                    // dialog and also log the error type.
                    State = AccelerationState.Unstart;
                    LOG.ERROR($"{kex.Message} 错误类型：{kex.Type}");
                    DialogManager.KernelException(kex);
                }
                catch (Exception ex)
                {
                    State = AccelerationState.Unstart;
                    LOG.ERROR("加速请求错误：" + ex.Message);
                    DialogManager.Show(ex.Message, "告警");
                }
                finally
                {
                    // This block runs on every path out of the try, including the early return for
                    // expired accounts, so the ball timer never keeps running after the attempt
                    // ends.
                    AccelerationBallTimeTimer.Stop();
                }
            });
        }

        /// <summary>
        /// 停止加速
        /// </summary>
        private void StopAcceleration()
        {
            // State shows Stopping at once. It only becomes Unstart in the finally block below,
            // after the unload and the server call have finished or thrown.
            State = AccelerationState.Stopping;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // 发送请求
                    IPKernel.UnLoad();
                    // A failure in the unload or in this request is swallowed, but State is still
                    // reset below.
                    WebService.StopSpeed(DDIC.Read<UserInfoModel>(EKey.Userinfo).Uid);
                    // The user info refresh is requested on a separate task, after the stop
                    // request has returned.
                    Task.Factory.StartNew(() =>
                    {
                        Messenger.Default.Send<object>(null, MessengerToken.RequestUserininfo);
                    });
                }
                catch
                {
                }
                finally
                {
                    State = AccelerationState.Unstart;
                }
            });
        }
        /// <summary>
        /// Sets Unstart at once and only unloads the kernel in the background. No stop request is
        /// sent to the server.
        /// </summary>
        void FastStopAcceleration()
        {
            State = AccelerationState.Unstart;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    IPKernel.UnLoad();
                }
                catch
                {

                }
            });
        }
        /// <summary>
        /// 处理规则
        /// </summary>
        /// <param name="startModel"></param>
        /// <returns></returns>
        private List<IRulesGroup> HandleRules(StartSpeedModel startModel)
        {
            // Builds four rule groups from the stored rules plus fixed entries, and returns them
            // in the order black, big, game, white.
            var rule = DDIC.Read<RulesModel>(EKey.Rules);
            //黑名单
            var blackGroup = new RulesGroup(RulesGroupType.BLACK);
            foreach (var item in rule.Blacks)
            {
                // Each item is named rule-{Id}. The Exit variants below register their exit with
                // RuleSpecifiesExitService under the same name.
                var blackItem = new RulesGroupItem(RulesType.BLACK, $"rule-{item.Id}", false);
                blackItem.InsertHosts(item.Applications, item.Hosts);
                blackGroup.InsertRulesItem(blackItem);
            }
            //通用
            var otherGroup = new RulesGroupItem(RulesType.BLACK, "VPN", false);
            // The fixed address list, both tunnel entrance addresses and every Data.GFWS domain
            // all go into one black item named VPN.
            foreach (var item in new string[] {
                "203.0.113.1",
                "203.0.113.2",
                "203.0.113.3",
                "203.0.113.4",
                "203.0.113.5",
                "203.0.113.6",
                "203.0.113.7",
                "203.0.113.8",
                "203.0.113.9",
                "203.0.113.10",
                "203.0.113.11",
                "203.0.113.12",
                "203.0.113.13",
                "203.0.113.14",
                "203.0.113.15",
                "203.0.113.16"})
            {
                otherGroup.InsertIPAddress(item);
            }
            otherGroup.InsertIPAddress(startModel.MovieTunnel.Entrance);
            otherGroup.InsertIPAddress(startModel.GameTunnel.Entrance);
            foreach (var item in Data.GFWS)
            {
                otherGroup.InsertDomain(item);
            }
            blackGroup.InsertRulesItem(otherGroup);
            //永久白名单
            var bigWhitesGroup = new RulesGroup(RulesGroupType.BIG);
            // Items from BigFlowExit also register their exit. Plain BigFlow items only add hosts.
            foreach (var item in rule.BigFlowExit)
            {
                var bigItemGroup = new RulesGroupItem(RulesType.WHITE, $"rule-{item.Id}", false);
                bigItemGroup.InsertHosts(item.Applications, item.Hosts);
                bigWhitesGroup.InsertRulesItem(bigItemGroup);
                RuleSpecifiesExitService.Add($"rule-{item.Id}", item.Exit);
            }
            foreach (var item in rule.BigFlow)
            {
                var bigItemGroup = new RulesGroupItem(RulesType.WHITE, $"rule-{item.Id}", false);
                bigItemGroup.InsertHosts(item.Applications, item.Hosts);
                bigWhitesGroup.InsertRulesItem(bigItemGroup);
            }
            //游戏通用
            var gameGroup = new RulesGroup(RulesGroupType.GAME);
            foreach (var item in rule.GamesExit)
            {
                var bigItemGroup = new RulesGroupItem(RulesType.WHITE, $"rule-{item.Id}", false);
                bigItemGroup.InsertHosts(item.Applications, item.Hosts);
                gameGroup.InsertRulesItem(bigItemGroup);
                RuleSpecifiesExitService.Add($"rule-{item.Id}", item.Exit);
            }
            foreach (var item in rule.Games)
            {
                var bigItemGroup = new RulesGroupItem(RulesType.WHITE, $"rule-{item.Id}", false);
                bigItemGroup.InsertHosts(item.Applications, item.Hosts);
                gameGroup.InsertRulesItem(bigItemGroup);
            }
            // A fixed white item with set host names and address ranges is added to the game group
            // after the rule-based items.
            var wxGameGroup = new RulesGroupItem(RulesType.WHITE, "微信游戏通道", false);
            wxGameGroup.InsertHosts(new string[] { "wechat.com" }, new string[] {
                "148.153.0.0/16",
                "153.3.0.0/17",
                "153.3.128.0/18",
            });
            gameGroup.InsertRulesItem(wxGameGroup);
            // This item is the only one built with true as its third argument.
            var iplib = new RulesGroupItem(RulesType.WHITE, "IP查询-百度-UU跑腿", true);
            iplib.InsertHosts(new string[] { "ip.baiduyundata.com" }, new string[] { "123.125.114.144" });
            gameGroup.InsertRulesItem(iplib);
            //白名单
            var whitesGroup = new RulesGroup(RulesGroupType.WHITE);
            foreach (var item in rule.WhitesExit)
            {
                var whiteItemGroup = new RulesGroupItem(RulesType.WHITE, $"rule-{item.Id}", false);
                whiteItemGroup.InsertHosts(item.Applications, item.Hosts);
                whitesGroup.InsertRulesItem(whiteItemGroup);
                RuleSpecifiesExitService.Add($"rule-{item.Id}", item.Exit);
            }
            foreach (var item in rule.OtherWhites)
            {
                var whiteItemGroup = new RulesGroupItem(RulesType.WHITE, $"rule-{item.Id}", false);
                whiteItemGroup.InsertHosts(item.Applications, item.Hosts);
                whitesGroup.InsertRulesItem(whiteItemGroup);
            }
            var otherWxGameGroup = new RulesGroupItem(RulesType.WHITE, "微信国内IP", false);
            // This item has no applications. Its address segments come from ChineseIPsHelper.
            otherWxGameGroup.InsertHosts(new string[] { }, ChineseIPsHelper.GetIPSegment().ToArray());
            whitesGroup.InsertRulesItem(otherWxGameGroup);
            // The list order matches the group construction order above.
            return new List<IRulesGroup>() {
                blackGroup,
                bigWhitesGroup,
                gameGroup,
                whitesGroup
            };
        }
        #endregion

        #region 请求加速时间
        /// <summary>
        /// 开启加速计时器
        /// </summary>
        private void StartAccelerationTimeTimer()
        {
            // Called once from the constructor. The timer then keeps running for the life of the
            // view model, whatever State is.
            accelerationTimeTimer.Start();
        }

        /// <summary>
        /// 停止加速计时器
        /// </summary>
        private void StopAccelerationTimeTimer()
        {
            accelerationTimeTimer.Stop();
        }

        /// <summary>
        /// 计时器回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AccelerationTimeTimerCallBack(object sender, ElapsedEventArgs e)
        {
            // 如果是体验用户
            if (ServiceLocator.Current.GetInstance<UserinfoViewModel>().IsOnTrial)
            {
                // 如果剩余免费时间已经为0，则需要停止加速
                if (CountdownSeconds == 0)
                {
                    // When no free time is left, a running session is stopped. The early return
                    // also means ReckonByTimeSeconds does not grow on that tick.
                    if (State == AccelerationState.Started)
                    {
                        StopAcceleration();
                    }
                    return;
                }
                // Example: if CountdownSeconds is 1, it becomes 0. After the two-second sleep a
                // user info refresh is requested, and the next tick finds 0 and stops a Started
                // session.
                CountdownSeconds--;
                Thread.Sleep(2000);
                if (CountdownSeconds == 0)
                {
                    Messenger.Default.Send<object>(null, MessengerToken.RequestUserininfo);
                }
            }
            // 如果状态 属于 已启动，则加速计时 ++
            if (State == AccelerationState.Started)
            {
                // The accelerated-seconds counter grows for every user, trial or not, on each tick
                // while State is Started.
                ReckonByTimeSeconds++;
            }
        }

        void UpdateUserininfoHandle(object sender)
        {
            // The message payload is ignored. The countdown is reloaded from the stored user info.
            CountdownSeconds = DDIC.Read<UserInfoModel>(EKey.Userinfo).FreeTime;
        }
        #endregion

        #region 加速小球
        /// <summary>
        /// 获取当前节点能力下探值
        /// </summary>
        /// <returns></returns>
        private object GetEntrancesDelay()
        {
            // 统计信息
            UserInfoModel userInfo = DDIC.Read<UserInfoModel>(EKey.Userinfo);
            // Queues a probe for every pair of entrance and port, over both TCP and UDP. For
            // example, 2 entrances with 3 TCP and 2 UDP ports give 6 TCP and 4 UDP probes.
            string[] entrancs = DDIC.Read<string[]>(EKey.Entrances);
            PortsModel ports = DDIC.Read<PortsModel>(EKey.Ports);
            Sniffer sniffer = new Sniffer(SNIFFER_TYPE.QUICK);
            foreach (var item in entrancs)
            {
                foreach (var item1 in ports.TCPs)
                {
                    sniffer.Push(new SnifferUserToken(item.ToString(), (ushort)item1, (uint)userInfo.Uid), System.Net.Sockets.ProtocolType.Tcp);
                }
                foreach (var item2 in ports.UDPs)
                {
                    sniffer.Push(new SnifferUserToken(item.ToString(), (ushort)item2, (uint)userInfo.Uid), System.Net.Sockets.ProtocolType.Udp);
                }
            }
            // The sniffer runs for a fixed 4.2 seconds. Results are read only after it has
            // stopped.
            sniffer.Start();
            System.Threading.Thread.Sleep(4200);
            sniffer.Stop();
            // Results are collected in the same entrance and port order used when the probes were
            // pushed.
            var tcpList = new List<object>();
            var udpList = new List<object>();
            foreach (var item in entrancs)
            {
                foreach (var item1 in ports.TCPs)
                {
                    var info = sniffer.GetDelayInformation(item, (ushort)item1);
                    // Only TCP entries carry the collect flag, which is false when no packets were
                    // sent.
                    tcpList.Add(new
                    {
                        ip = item,
                        port = item1,
                        min = info.MinDelay,
                        ave = info.AveDelay,
                        max = info.MaxDelay,
                        mdev = info.Mdev,
                        count = info.SendPacketCount,
                        lost = info.Lost,
                        collect = info.SendPacketCount == 0 ? false : true
                    });
                }
                foreach (var item2 in ports.UDPs)
                {
                    var info = sniffer.GetDelayInformation(item, (ushort)item2);
                    udpList.Add(new
                    {
                        ip = item,
                        port = item2,
                        min = info.MinDelay,
                        ave = info.AveDelay,
                        max = info.MaxDelay,
                        mdev = info.Mdev,
                        count = info.SendPacketCount,
                        lost = info.Lost,
                    });
                }
            }
            // The anonymous object groups the results as udps and tcps arrays, and is passed to
            // StartSpeed as the entrances delay.
            return new
            {
                udps = udpList.ToArray(),
                tcps = tcpList.ToArray(),
            };
        }

        /// <summary>
        /// The displayed progress value. It lags behind ProgressValue and moves one unit per ball
        /// timer tick.
        /// </summary>
        public int AccelerationBallShowProgressValue
        {
            get { return _AccelerationBallShowProgressValue; }
            set { Set(ref _AccelerationBallShowProgressValue, value); }
        }

        /// <summary>
        /// 进度条每一次前进的耗时极限
        /// </summary>
        Timer AccelerationBallTimeTimer;

        /// <summary>
        /// 加速小球控制时间器
        /// </summary>
        private void AccelerationBallShowProgressValueTimerCallBack(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The value moves up by one until it reaches ProgressValue and never passes it.
                // The timer stops itself only at 100. If a failed start leaves it at 99, the
                // finally block in StartAcceleration stops the timer instead.
                if (AccelerationBallShowProgressValue < ProgressValue)
                {
                    AccelerationBallShowProgressValue = AccelerationBallShowProgressValue + 1;
                }
                else if (AccelerationBallShowProgressValue == 100)
                {
                    AccelerationBallTimeTimer.Stop();
                }
            }
            catch
            {
            }
        }
        #endregion
    }
    /// <summary>
    /// 加速阶段
    /// </summary>
    public enum AccelerationState
    {
        /// <summary>
        /// 未开始
        /// </summary>
        Unstart,
        /// <summary>
        /// 启动中
        /// </summary>
        Launching,
        /// <summary>
        /// 已开始
        /// </summary>
        Started,
        /// <summary>
        /// 停止中
        /// </summary>
        Stopping
    }
}
