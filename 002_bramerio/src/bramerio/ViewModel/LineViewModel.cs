/*
 * Builds the grouped list of acceleration lines and keeps each line's signal status current from
 * live delay measurements. On load, LineViewModel reads the path groups, per-path load data,
 * entrances and ports from DDIC. It turns each path into a LineItemViewModel and shares instances
 * across loads through LineDictionary, which is keyed by Key. It then pushes one probe token per
 * entrance and port into a Sniffer and starts a 2-second timer. Each tick recomputes every line's
 * Delay from the sniffer's figures and maps it to a SignalStatus. Unloading stops the timer and
 * the sniffer.
 */
using IPLib;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace bramerio
{
    /// <summary>
    /// 线路组子项目模型
    /// </summary>
    public class LineGroupItemViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 线路项目
        /// </summary>
        private ObservableCollection<LineItemViewModel> _Items;
        /// <summary>
        /// 线路项目
        /// </summary>
        public ObservableCollection<LineItemViewModel> Items
        {
            get { return _Items; }
            set
            {
                Set(() => Items, ref _Items, value, false);
            }
        }

        /// <summary>
        /// 分组名称
        /// </summary>
        private string _Name;
        /// <summary>
        /// 分组名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                Set(() => Name, ref _Name, value, false);
            }
        }

        /// <summary>
        /// 分组描述
        /// </summary>
        private string _Description;
        /// <summary>
        /// 分组描述
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set
            {
                Set(() => Description, ref _Description, value, false);
            }
        }

        /// <summary>
        /// 国家中文名称
        /// </summary>
        private string _CountryChineseName;
        /// <summary>
        /// 图标名称
        /// </summary>
        public string CountryChineseName
        {
            get { return _CountryChineseName; }
            set
            {
                Set(() => CountryChineseName, ref _CountryChineseName, value, false);
            }
        }

        /// <summary>
        /// 是否选中项，主要用于路线切换返回时筛选调已加速的路线
        /// </summary>
        private bool _IsChecked;
        /// <summary>
        /// 是否选中项，主要用于路线切换返回时筛选调已加速的路线
        /// </summary>
        public bool IsChecked
        {
            // Set during LineViewModel's load when any path in this group has the same Key as the
            // application's current acceleration line.
            get { return _IsChecked; }
            set
            {
                Set(() => IsChecked, ref _IsChecked, value, false);
            }
        }

        public LineGroupItemViewModel() { }
    }

    /// <summary>
    /// 线路项目模型
    /// </summary>
    public class LineItemViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 信号状态
        /// </summary>
        private SignalStatus _SignalStatus;
        /// <summary>
        /// 信号状态
        /// </summary>
        public SignalStatus SignalStatus
        {
            get { return _SignalStatus; }
            set
            {
                Set(() => SignalStatus, ref _SignalStatus, value, false);
            }
        }

        /// <summary>
        /// 服务器负载状态
        /// </summary>
        private ServerLoadStatus _ServerLoadStatus;
        /// <summary>
        /// 服务器负载状态
        /// </summary>
        public ServerLoadStatus ServerLoadStatus
        {
            get { return _ServerLoadStatus; }
            set
            {
                Set(() => ServerLoadStatus, ref _ServerLoadStatus, value, false);
            }
        }

        /// <summary>
        /// 线路类型
        /// </summary>
        private LineType _LineType;
        /// <summary>
        /// 线路类型
        /// </summary>
        public LineType LineType
        {
            get { return _LineType; }
            set
            {
                Set(() => LineType, ref _LineType, value, false);
            }
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        private string _Name;
        /// <summary>
        /// 显示名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                Set(() => Name, ref _Name, value, false);
            }
        }

        /// <summary>
        /// 线路的ID号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 对应的入口服务器的IP地址
        /// </summary>
        public string EntranceServer { get; set; }
        /// <summary>
        /// 延迟时长
        /// </summary>
        public int Delay { get; set; }
        /// <summary>
        /// 附件延迟时长
        /// </summary>
        public int DelayB { get; set; }

        /// <summary>
        /// Used for the two locally built auto-select entries, which are filled in by object
        /// initializers rather than from path data.
        /// </summary>
        public LineItemViewModel() { }

        public LineItemViewModel(PathModel pathItem, PathLoadModel pathLoad)
        {
            // A Level of 1 means a direct line, and any other level is treated as a bypass line.
            LineType = (pathItem.Level == 1) ? LineType.Direct : LineType.Bypass;
            Name = pathItem.Name;
            // Every line starts as Good; the first timer tick replaces this with a status derived
            // from the measured delay.
            SignalStatus = SignalStatus.Good;
            // Load thresholds: 90 or more gives Full, 75 up to 90 gives High, and below 75 gives
            // Low; for example, a load of 80 gives High.
            ServerLoadStatus = pathLoad.Load >= 90D ? ServerLoadStatus.Full : (pathLoad.Load >= 75D ? ServerLoadStatus.High : ServerLoadStatus.Low);
            Id = pathItem.Pid;
            // DelayB keeps the delay figure from the load data, and it is added to the measured
            // delay on every tick.
            DelayB = pathLoad.Delay;
            EntranceServer = pathItem.Entrance;
        }

        public override string ToString()
        {
            // Key is built from this string, so two items with the same Id and EntranceServer
            // count as the same line in LineDictionary and in the current-line comparison.
            return string.Format("Id={0}, EntranceServer={1}", Id, EntranceServer);
        }

        public string Key
        {
            get { return ToString(); }
        }

        /// <summary>
        /// 更新延迟
        /// </summary>
        public void UpdateDelay()
        {
            // Delay limits are inclusive: 200 is Good, 201 to 550 is Normal, and 551 or more is
            // Bad; for example, 300 gives Normal.
            if (Delay <= 200)
                SignalStatus = SignalStatus.Good;
            else if (Delay <= 550)
                SignalStatus = SignalStatus.Normal;
            else
                SignalStatus = SignalStatus.Bad;
        }
    }

    /// <summary>
    /// 加速线路模型
    /// </summary>
    public class LineViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Replaced as a whole on the UI dispatcher each time a load completes, and not changed in
        /// place.
        /// </summary>
        private ObservableCollection<LineGroupItemViewModel> _Items;
        public ObservableCollection<LineGroupItemViewModel> Items
        {
            get { return _Items; }
            set
            {
                Set(() => Items, ref _Items, value, false);
            }
        }
        /// <summary>
        /// 电影自动选路
        /// </summary>
        private LineItemViewModel _AutoLineItem;
        /// <summary>
        /// 电影自动选路
        /// </summary>
        public LineItemViewModel AutoLineItem
        {
            get { return _AutoLineItem; }
            set
            {
                Set(() => AutoLineItem, ref _AutoLineItem, value, false);
            }
        }

        /// <summary>
        /// 游戏自动选项属性
        /// </summary>
        private LineItemViewModel _GameAutoLineItem;
        public LineItemViewModel GameAutoLineItem
        {
            get { return _GameAutoLineItem; }
            set
            {
                Set(() => GameAutoLineItem, ref _GameAutoLineItem, value, false);
            }
        }

        /// <summary>
        /// Maps Key to item. It is written during load and enumerated on the timer's thread-pool
        /// thread, and a concurrent dictionary lets that enumeration run while entries are added.
        /// Entries survive unload, so a reload reuses the same item objects.
        /// </summary>
        private ConcurrentDictionary<string, LineItemViewModel> LineDictionary;

        /// <summary>
        /// Replaced with a new instance on each load; UnloadedCommandExcute stops whichever
        /// instance is current at that moment.
        /// </summary>
        private Sniffer _Sniffer;
        private Sniffer Sniffer
        {
            get { return _Sniffer; }
            set { _Sniffer = value; }
        }
        public ICommand LoadedCommand { get; set; }
        public ICommand UnloadedCommand { get; set; }

        private System.Timers.Timer updateDelayTimer;

        public ICommand LaunchExplorerCommand { get; set; }

        public LineViewModel()
            : base()
        {
            LineDictionary = new ConcurrentDictionary<string, LineItemViewModel>();
            // Interval of 2000 ms; with no SynchronizingObject set, Elapsed runs on a thread-pool
            // thread rather than on the UI thread.
            updateDelayTimer = new Timer(2000);

            LoadedCommand = new GalaSoft.MvvmLight.Command.RelayCommand<object>(LoadedCommandExcute);
            UnloadedCommand = new GalaSoft.MvvmLight.Command.RelayCommand(UnloadedCommandExcute);

            // The two auto entries are not added to LineDictionary here, so the delay timer never
            // updates them; they use Ids -1 and -2.
            AutoLineItem = new LineItemViewModel()
            {
                SignalStatus = SignalStatus.Good,
                ServerLoadStatus = ServerLoadStatus.Low,
                LineType = LineType.MovieAuto,
                Name = "自动选择",
                Id = -1
            };

            GameAutoLineItem = new LineItemViewModel()
            {
                SignalStatus = SignalStatus.Good,
                ServerLoadStatus = ServerLoadStatus.Low,
                LineType = LineType.GameAuto,
                Name = "游戏自动",
                Id = -2
            };
            // Creating a sniffer here means Unloaded has an instance to stop even if a load fails
            // before it assigns its own.
            Sniffer = new Sniffer(SNIFFER_TYPE.SLOW);
            updateDelayTimer.AutoReset = true;
            updateDelayTimer.Elapsed += UpdateDelayTimer_Elapsed;
            // The timer stays idle until a load finishes pushing the probes.
            updateDelayTimer.Stop();
        }

        /// <summary>
        /// 加载事件处理
        /// </summary>
        /// <param name="value"></param>
        private void LoadedCommandExcute(object value)
        {
            // Any exception in this method is swallowed by the empty catch. For example, a path
            // with no load entry or a null current line ends the load at that point, and the
            // remaining steps, such as starting the sniffer, never run.
            try
            {
                PathGroupModel[] tempGroupItems = DDIC.Read<PathGroupModel[]>(EKey.GroupInfo);

                List<LineGroupItemViewModel> lineGroupItems = new List<LineGroupItemViewModel>();

                LoadModel[] pathLoads = DDIC.Read<LoadModel[]>(EKey.Loads);

                Dictionary<int, PathLoadModel> dic = new Dictionary<int, PathLoadModel>();
                // When the same Pid appears more than once, Add throws and the inner catch ignores
                // it, so the first load entry for a Pid wins.
                foreach (LoadModel tempLoad in pathLoads)
                {
                    foreach (var path in tempLoad.Paths)
                    {
                        try
                        {
                            dic.Add(path.Pid, path);
                        }
                        catch
                        { }
                    }
                }
                LineItemViewModel currLine = CommonServiceLocator.ServiceLocator.Current.GetInstance<ApplicationViewModel>().CurrentAccelerationLineItem;
                foreach (var tempGroupItem in tempGroupItems)
                {
                    var lineItems = new List<LineItemViewModel>();
                    bool isChecked = false;
                    foreach (PathModel path in tempGroupItem.Paths)
                    {
                        // dic[path.Pid] throws KeyNotFoundException for a path with no load entry,
                        // which abandons the whole load through the outer catch.
                        var item = new LineItemViewModel(path, dic[path.Pid]);
                        // Reusing an existing instance keeps its Delay and SignalStatus from
                        // earlier ticks; the new item is used only when the key is new.
                        if (LineDictionary.ContainsKey(item.Key))
                        {
                            lineItems.Add(LineDictionary[item.Key]);
                        }
                        else
                        {
                            LineDictionary.TryAdd(item.Key, item);
                            lineItems.Add(item);
                        }
                        // Comparing the fresh item's key is enough, because a reused instance has
                        // the same key.
                        if (item.Key == currLine.Key)
                        {
                            isChecked = true;
                        }
                    }
                    lineGroupItems.Add(
                    new LineGroupItemViewModel()
                    {
                        Name = tempGroupItem.Name,
                        Description = tempGroupItem.Description,
                        CountryChineseName = tempGroupItem.IconName,
                        Items = new ObservableCollection<LineItemViewModel>(lineItems),
                        IsChecked = isChecked
                    });
                }

                // Items is bound to the view, so it is assigned on the UI dispatcher; this method
                // itself runs on the command's calling thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    try { Items = new ObservableCollection<LineGroupItemViewModel>(lineGroupItems); } catch { }
                }));


                UserInfoModel user = DDIC.Read<UserInfoModel>(EKey.Userinfo);

                string[] entrances = DDIC.Read<string[]>(EKey.Entrances);
                Sniffer = new Sniffer(SNIFFER_TYPE.SLOW);
                PortsModel ports = DDIC.Read<PortsModel>(EKey.Ports);
                // One token is pushed per entrance for each port in each list; for example, 2
                // entrances with 3 TCP ports and 1 UDP port give 8 probes.
                foreach (var entrance in entrances)
                {
                    foreach (var port in ports.TCPs)
                    {
                        Sniffer.Push(new SnifferUserToken(entrance, (ushort)port, (uint)user.Uid), ProtocolType.Tcp);
                    }

                    foreach (var port in ports.UDPs)
                    {
                        Sniffer.Push(new SnifferUserToken(entrance, (ushort)port, (uint)user.Uid), ProtocolType.Udp);
                    }
                }

                // The sniffer starts before the timer, so the first tick, 2 seconds later, can
                // read delay information for the pushed entrances.
                Sniffer.Start();
                updateDelayTimer.Enabled = true;
                updateDelayTimer.Start();
            }
            catch
            {
            }
        }


        private void UnloadedCommandExcute()
        {
            updateDelayTimer.Enabled = false;
            updateDelayTimer.Stop();
            // Capturing the instance first means the background task stops this sniffer even if a
            // later load assigns a new one to the property.
            Sniffer sniffer = Sniffer;
            Task.Factory.StartNew(() =>
            {
                sniffer.Stop();
            });
        }

        /// <summary>
        /// 更新各线路延迟数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs every 2 seconds on a thread-pool thread while loaded; the item properties it
            // sets raise PropertyChanged from that thread.
            foreach (var item in LineDictionary)
            {
                if (item.Value.LineType != LineType.GameAuto && item.Value.LineType != LineType.MovieAuto)
                {
                    DelayInformation info = Sniffer.GetDelayInformation(item.Value.EntranceServer);
                    // Each packet loss counts as 10 ms. For example, Delay 120, Lost 3 and DelayB
                    // 50 give 200, which is Good, while Lost 4 gives 210, which is Normal.
                    item.Value.Delay = info.Delay + info.Lost * 10 + item.Value.DelayB;
                    // Delay itself raises no change notification; only the SignalStatus that
                    // UpdateDelay sets does.
                    item.Value.UpdateDelay();
                }
            }
        }
    }
}
