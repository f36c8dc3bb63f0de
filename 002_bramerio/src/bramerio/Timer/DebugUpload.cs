/*
 * While started, fires every 10 seconds and, only when the kernel is loaded and the UPLOAD_DEBUG
 * flag is on, drains the queued DNS items and uploads them for the stored user id together with
 * the current request and response items. Heartbeat sets the flag from each server reply, and it
 * starts and stops this timer together with its own.
 */
using System.Collections.Generic;
using System.ServiceProcess;
using System.Timers;
using System.Windows;

namespace bramerio
{
    /// <summary>
    /// 实时上传
    /// </summary>
    public class DebugUpload
    {
        /// <summary>
        /// 定时器
        /// </summary>
        public Timer HeartbeatTimer
        {
            get;
            set;
        }

        public DebugUpload()
        {
            // The interval is 10000 ms; AutoReset keeps the timer firing until Stop is called, and
            // Elapsed is raised on a thread-pool thread.
            HeartbeatTimer = new Timer(10000);
            HeartbeatTimer.Elapsed += TimerCallBack;
            HeartbeatTimer.AutoReset = true;
        }

        /// <summary>
        /// 开始实时上传
        /// </summary>
        public void Start()
        {
            HeartbeatTimer.Start();
        }

        /// <summary>
        /// 停止实时上传
        /// </summary>
        public void Stop()
        {
            HeartbeatTimer.Stop();
        }

        /// <summary>
        /// 上传间隔定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerCallBack(object sender, ElapsedEventArgs e)
        {
            // When either check fails, the tick returns early and leaves the queue and the
            // dictionaries untouched.
            if (!IPLib.IPKernel.IsLoaded)
            {
                return;
            }

            if (!IPLib.GlobalParameters.UPLOAD_DEBUG)
            {
                return;
            }

            //***************
            // 上传排队的Dns报文
            //***************
            var dnsItemModels = new List<IPLib.DnsItemModel>();
            // Items dequeued here are removed from the shared queue, while the two dictionaries
            // below are only copied, so their entries are sent again on every tick.
            while (IPLib.DebuguploadHelper.DnsQueue.Count > 0)
            {
                IPLib.DnsItemModel dnsItemModel;
                if (IPLib.DebuguploadHelper.DnsQueue.TryDequeue(out dnsItemModel))
                {
                    dnsItemModels.Add(dnsItemModel);
                }
            }

            WebService.Debugupload(
                DDIC.Read<UserInfoModel>(EKey.Userinfo).Uid,
                dnsItemModels.ToArray(),
                new List<IPLib.IPItemModel>(IPLib.DebuguploadHelper.RequestDictionary.Values).ToArray(),
                new List<IPLib.IPItemModel>(IPLib.DebuguploadHelper.ResponseDictionary.Values).ToArray());
        }
    }
}
