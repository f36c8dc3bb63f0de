/*
 * Sends a heartbeat to the web service every two minutes and on demand. It reports the user id,
 * the stored keys and, when the kernel is loaded, latency and port details for the movie and game
 * line tunnels over UDP and TCP. The reply drives the rest: certain codes log the user out or
 * unload the kernel and stop acceleration, changed key user info is written back to storage and
 * broadcast, the ack is stored, and IsDebug switches the flag that DebugUpload checks. Start and
 * Stop control both timers together, and any exception during a heartbeat is only logged.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.ServiceProcess;
using System.Timers;
using System.Windows;

namespace bramerio
{
    /// <summary>
    /// 心跳
    /// </summary>
    public class Heartbeat
    {
        /// <summary>
        /// 定时器
        /// </summary>
        public Timer HeartbeatTimer
        {
            get;
            set;
        }

        private DebugUpload DebugUpload
        {
            get;
            set;
        }

        public Heartbeat()
        {
            // 120000 ms is two minutes; the DebugUpload timer is created here but runs only
            // between Start and Stop.
            HeartbeatTimer = new Timer(120000);
            DebugUpload = new DebugUpload();
            HeartbeatTimer.Elapsed += TimerCallBack;
            HeartbeatTimer.AutoReset = true;
            // A RequestUserininfo message runs a heartbeat at once on the sender's thread; the
            // callback ignores its null sender and event arguments.
            Messenger.Default.Register<object>(this, MessengerToken.RequestUserininfo, (sender) => TimerCallBack(null, null));
        }

        /// <summary>
        /// 开始心跳
        /// </summary>
        public void Start()
        {
            HeartbeatTimer.Start();
            DebugUpload.Start();
        }

        /// <summary>
        /// 停止心跳
        /// </summary>
        public void Stop()
        {
            HeartbeatTimer.Stop();
            DebugUpload.Stop();
        }

        /// <summary>
        /// 心跳请求
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerCallBack(object sender, ElapsedEventArgs e)
        {

            try
            {
                // If Read returns null, accessing Uid throws, and the catch skips this heartbeat
                // without sending anything.
                var uid = DDIC.Read<UserInfoModel>(EKey.Userinfo).Uid;
                // These defaults are sent when the kernel is not loaded: os is 1, both integration
                // ids are 0, and all four tunnel objects are null.
                var os = 1;
                var movieIntegration = 0;
                var gameIntegration = 0;

                //
                // 代理线路
                //
                object movieUdpLineTunnel = null;
                object gameUdpLineTunnel = null;
                object movieTcpLineTunnel = null;
                object gameTcpLineTunnel = null;
                if (IPLib.IPKernel.IsLoaded)
                {
                    var gameUdpDelayInformation = IPLib.GlobalParameters.GameUDPEntranceDelayInfomation;
                    var movieUdpDelayInformation = IPLib.GlobalParameters.MovieUDPEntranceDelayInfomation;
                    var gameTcpDelayInformation = IPLib.GlobalParameters.GameTCPEntranceDelayInfomation;
                    var movieTcpDelayInformation = IPLib.GlobalParameters.MovieTCPEntranceDelayInfomation;

                    // Each tunnel object maps the multiplier to text: Double gives "Double",
                    // Haploid gives "Haploid" and any other value gives "None". The UDP and TCP
                    // objects of the same tunnel share one multiplier.
                    var movieMultiple = IPLib.GlobalParameters.MovieLineTunnel.Multiple;
                    var gameMultiple = IPLib.GlobalParameters.GameLineTunnel.Multiple;

                    #region 视频UDP信息

                    // Each anonymous object is passed as object, so the service sees only its
                    // property names and values; the UDP objects carry udpPort and the TCP objects
                    // carry tcpPort, with all other fields matching.
                    movieUdpLineTunnel = new
                    {
                        udpPort = IPLib.GlobalParameters.MovieLineTunnel.UDPPort,

                        minDelay = movieUdpDelayInformation.MinDelay,

                        aveDelay = movieUdpDelayInformation.AveDelay,

                        maxDelay = movieUdpDelayInformation.MaxDelay,

                        mDev = movieUdpDelayInformation.Mdev,

                        sendPacketCount = movieUdpDelayInformation.SendPacketCount,

                        lost = movieUdpDelayInformation.Lost,

                        multiple = movieMultiple == IPLib.MultipleType.Double ? "Double" : (movieMultiple == IPLib.MultipleType.Haploid ? "Haploid" : "None"),
                    };

                    #endregion

                    #region 游戏UDP信息

                    gameUdpLineTunnel = new
                    {
                        udpPort = IPLib.GlobalParameters.GameLineTunnel.UDPPort,

                        minDelay = gameUdpDelayInformation.MinDelay,

                        aveDelay = gameUdpDelayInformation.AveDelay,

                        maxDelay = gameUdpDelayInformation.MaxDelay,

                        mDev = gameUdpDelayInformation.Mdev,

                        sendPacketCount = gameUdpDelayInformation.SendPacketCount,

                        lost = gameUdpDelayInformation.Lost,

                        multiple = gameMultiple == IPLib.MultipleType.Double ? "Double" : (gameMultiple == IPLib.MultipleType.Haploid ? "Haploid" : "None"),
                    };

                    #endregion

                    #region 视频TCP信息

                    movieTcpLineTunnel = new
                    {
                        tcpPort = IPLib.GlobalParameters.MovieLineTunnel.TCPPort,

                        minDelay = movieTcpDelayInformation.MinDelay,

                        aveDelay = movieTcpDelayInformation.AveDelay,

                        maxDelay = movieTcpDelayInformation.MaxDelay,

                        mDev = movieTcpDelayInformation.Mdev,

                        sendPacketCount = movieTcpDelayInformation.SendPacketCount,

                        lost = movieTcpDelayInformation.Lost,

                        multiple = movieMultiple == IPLib.MultipleType.Double ? "Double" : (movieMultiple == IPLib.MultipleType.Haploid ? "Haploid" : "None"),
                    };

                    #endregion

                    #region 游戏TCP信息

                    gameTcpLineTunnel = new
                    {
                        tcpPort = IPLib.GlobalParameters.GameLineTunnel.TCPPort,

                        minDelay = gameTcpDelayInformation.MinDelay,

                        aveDelay = gameTcpDelayInformation.AveDelay,

                        maxDelay = gameTcpDelayInformation.MaxDelay,

                        mDev = gameTcpDelayInformation.Mdev,

                        sendPacketCount = gameTcpDelayInformation.SendPacketCount,

                        lost = gameTcpDelayInformation.Lost,

                        multiple = gameMultiple == IPLib.MultipleType.Double ? "Double" : (gameMultiple == IPLib.MultipleType.Haploid ? "Haploid" : "None"),
                    };

                    #endregion

                    // A loaded kernel switches os to 4 and reports each tunnel's Pid as its
                    // integration value.
                    os = 4;

                    movieIntegration = IPLib.GlobalParameters.MovieLineTunnel.Pid;

                    gameIntegration = IPLib.GlobalParameters.GameLineTunnel.Pid;
                }

                var keysModel = DDIC.Read<KeysModel>(EKey.Keys);

                // Blocks the timer thread until the reply arrives; the Code and Data fields of the
                // reply decide every step below.
                var returnData = WebService.Heartbeat(uid, os, keysModel, movieIntegration, gameIntegration, movieUdpLineTunnel, gameUdpLineTunnel, movieTcpLineTunnel, gameTcpLineTunnel);

                //用户被禁用
                if (returnData.Code == 3122 || returnData.Code == 3123)
                {
                    // The logout is broadcast first, and then the server's message is shown.
                    Messenger.Default.Send<object>(null, MessengerToken.LogoutCommand);
                    DialogManager.Show(returnData.Msg, "提示");
                }
                //重复登录
                if (returnData.Code == 3121 && IPLib.IPKernel.IsLoaded)
                {
                    // This branch runs only while the kernel is loaded, so a repeated 3121 after
                    // the unload shows no further dialog.
                    DialogManager.Show(returnData.Msg, "提示");
                    // 卸载驱动
                    IPLib.IPKernel.UnLoad();
                    try
                    {
                        DDIC.Read<UserInfoModel>(EKey.Userinfo);
                    }
                    catch
                    {
                    }

                    //这里用户重复登录后，停止加速
                    Messenger.Default.Send<object>(null, MessengerToken.StopAcceleration);
                }

                //VIP信息发生更新
                if (returnData.Data.UserInfo != null && returnData.Data.KeyUserInfo != keysModel.UserInfo)
                {
                    //记录key
                    keysModel.UserInfo = returnData.Data.KeyUserInfo;
                    // This runs when the reply carries user info and its KeyUserInfo differs from
                    // the stored one: a stored "a" and a returned "b" writes "b" into Keys, saves
                    // the new user info and broadcasts it. When the key matches, only a Code of 0
                    // broadcasts the returned user info, and nothing is stored.
                    DDIC.Write(EKey.Keys, keysModel);
                    DDIC.Write(EKey.Userinfo, returnData.Data.UserInfo);
                    Messenger.Default.Send<object>(returnData.Data.UserInfo, MessengerToken.UpdateUserinfo);
                }
                else if (returnData.Code == 0)
                {
                    Messenger.Default.Send<object>(returnData.Data.UserInfo, MessengerToken.UpdateUserinfo);
                }

                //心跳ack
                if (!string.IsNullOrWhiteSpace(returnData.Data.HeartbeatAck))
                {
                    // A blank ack leaves the previously stored ack unchanged.
                    DDIC.Write(EKey.Ack, returnData.Data.HeartbeatAck);
                }

                //***********************************************
                //*是否为debug用户
                //***********************************************
                if (returnData.Data.IsDebug)
                {
                    // The flag is recomputed on every heartbeat, so DebugUpload's next 10-second
                    // tick follows the latest server setting.
                    IPLib.GlobalParameters.UPLOAD_DEBUG = true;
                }
                else
                {
                    IPLib.GlobalParameters.UPLOAD_DEBUG = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null reply or missing stored data, is only logged;
                // AutoReset keeps the timer running, so the next heartbeat tries again.
                LOG.ERROR(string.Format(@"出现错误：{0}", ex));
            }
        }
    }
}
