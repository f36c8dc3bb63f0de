using System.Collections.Generic;

namespace IPLib
{
    /// <summary>
    /// 加速内核：安装并打开驱动，注册并启动事件循环中的所有服务
    /// </summary>
    public static class IPKernel
    {
        private static readonly object _lockHelper = new object();

        /// <summary>
        /// 是否已加载
        /// </summary>
        public static bool IsLoaded { get; private set; }

        /// <summary>
        /// 驱动句柄
        /// </summary>
        public static DriverHandle Handle { get; private set; }

        private static List<IEventLoopService> Services { get; set; } = new List<IEventLoopService>();

        /// <summary>
        /// 加载内核，调用前需先 GlobalParameters.Initialization
        /// </summary>
        public static void Load()
        {
            lock (_lockHelper)
            {
                if (IsLoaded)
                {
                    return;
                }

                Handle = new DriverHandle();
                Handle.Install();
                try
                {
                    StartServices();
                    Handle.Start();
                }
                catch
                {
                    StopServices();
                    Handle.UnInstall();
                    throw;
                }
                IsLoaded = true;
            }
        }

        /// <summary>
        /// 卸载内核
        /// </summary>
        public static void UnLoad()
        {
            lock (_lockHelper)
            {
                IsLoaded = false;
                Handle?.UnInstall();
                StopServices();
            }
        }

        /// <summary>
        /// 注册服务并启动事件循环（驱动之后的全部处理）
        /// </summary>
        internal static void StartServices()
        {
            Services = new List<IEventLoopService>
            {
                new RawDataClassificationService(),
                new ConnectOrListenService(),
                new ApplicationFilterService(),
                new DnsFliterService(),
                new IPFilterService(),
                new IPConverService(),
                new PackService(),
                new GameForwardService(),
                new MovieForwardService(),
                new ReceiveFromServerService(),
                new ServerHeartbeatService(),
                new DnsUpdateService(),
                new ReorganizePacketsService(),
                new WriteToDriverChecksumService(),
                new WriteToDriverService()
            };
            foreach (var service in Services)
            {
                service.Register();
            }

            IntermediateServiceHelper.Start();
            WriteToDriverEventLoopManager.Instance.Start();
            RemoteServerReceiveEventLoopManager.Instance.Start();
            ForwardEventLoopManager.Instance.Start();
            DriverDataEventLoopManager.Instance.Start();
        }

        /// <summary>
        /// 停止事件循环并释放服务
        /// </summary>
        internal static void StopServices()
        {
            DriverDataEventLoopManager.Instance.Stop();
            ForwardEventLoopManager.Instance.Stop();
            RemoteServerReceiveEventLoopManager.Instance.Stop();
            WriteToDriverEventLoopManager.Instance.Stop();
            foreach (var service in Services)
            {
                service.ReleaseSesources();
            }
            Services.Clear();

            IntermediateServiceHelper.Stop();
            GlobalParameters.DnsManager?.StopClear();
        }
    }
}
