/*
 * Holds the notice list shown in the UI, plus a design-time subclass with three sample notices. On
 * a Loaded command with an empty list, a background task fetches news and stores it in the DDIC
 * cache under EKey.News when the response code is 0, then marshals to the UI dispatcher to rebuild
 * Items from that cache. The rebuilt list takes at most the first three notices and repeats the
 * first one at the end.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace bramerio
{
    /// <summary>
    /// 设计器数据模型
    /// </summary>
    public class NoticeItemListDesignModel : NoticeItemListViewModel
    {
        public static NoticeItemListDesignModel Instance
        {
            get
            {
                return new NoticeItemListDesignModel();
            }
        }

        public NoticeItemListDesignModel()
            : base()
        {
            Items = new ObservableCollection<NoticeItemViewModel>(new NoticeItemViewModel[]{
                new NoticeItemViewModel(){
                    Content="最新公告1最新公告1最新公告1...",
                    JumpLink = OldResources.Common.HelpCenterUrl,
                },
                new NoticeItemViewModel(){
                    Content = "最新公告2最新公告2最新公告2...",
                    JumpLink = OldResources.Common.HelpCenterUrl,
                },
                new NoticeItemViewModel(){
                    Content="最新公告3最新公告3最新公告3...",
                    JumpLink = OldResources.Common.HelpCenterUrl,
                }
            });
        }
    }

    /// <summary>
    /// 公告列表 视图模型
    /// </summary>
    public class NoticeItemListViewModel : ViewModelBase
    {
        private ObservableCollection<NoticeItemViewModel> _Items;
        /// <summary>
        /// 公告列表集合
        /// </summary>
        public ObservableCollection<NoticeItemViewModel> Items
        {
            get { return _Items; }
            set { Set(() => Items, ref _Items, value); }
        }

        public NoticeItemListViewModel()
            : base()
        {
            _Items = new ObservableCollection<NoticeItemViewModel>();
            LoadedCommand = new GalaSoft.MvvmLight.Command.RelayCommand(LoadedCommandExcute);
        }

        /// <summary>
        /// 加载命令
        /// </summary>
        public System.Windows.Input.ICommand LoadedCommand { get; set; }
        private void LoadedCommandExcute()
        {
            // Makes loading happen once: after a load with any notices Items holds at least two
            // entries, so later Loaded events return early; a load with none leaves Items empty
            // and the next Loaded tries again.
            if (Items != null && Items.Count > 0) { return; }//已加载 这里加载完就不再加载了
            System.Threading.Tasks.Task.Factory.StartNew(LoadedCommandExcuteAsync);
        }
        private void LoadedCommandExcuteAsync()
        {
            try
            {
                ResponseModel<NewsModel> responseWebNews = WebService.WebNews();
                if (responseWebNews.Code == 0) { DDIC.Write(EKey.News, responseWebNews.Data); }//记录资讯
            }
            catch { }
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(loadednotices));
        }
        /// <summary>
        /// 加载公告
        /// </summary>
        private void loadednotices()
        {
            // Runs on the UI thread through the dispatcher, since Items is bound to the view.
            Items.Clear();
            NewsModel data = DDIC.Read<NewsModel>(EKey.News);
            List<NoticeItemViewModel> itemViewModelList = new List<NoticeItemViewModel>();
            // Caps the list at three entries; for example five cached notices give entries 0, 1
            // and 2.
            for (int i = 0; (i < data.NoticeList.Count) && (i < 3); ++i)
            {
                itemViewModelList.Add(new NoticeItemViewModel() { Content = data.NoticeList[i].Title, JumpLink = data.NoticeList[i].Url });
            }
            if (itemViewModelList.Count > 0)
            {
                // The first entry is appended again, so three notices become four entries ending
                // with the same object as the first.
                itemViewModelList.Add(itemViewModelList[0]);
            }
            // Replacing the whole collection raises one property change through Set instead of one
            // change per added item.
            Items = new ObservableCollection<NoticeItemViewModel>(itemViewModelList);
        }
    }
}
