/*
 * Fills two bound lists, notices and questions, from cached news data when the view loads. A
 * background task refreshes the cache from WebService.WebNews only when the cached notice list is
 * missing or empty. The UI dispatcher then rebuilds both lists from whatever the cache holds.
 * Items appear newest first, and each gets an IsEven flag that alternates with its position.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;

namespace bramerio
{
    public class QuestionNoticeListViewModel : ViewModelBase
    {
        private ObservableCollection<QuestionNoticeItemViewModel> _NormalQuestionItems;
        public ObservableCollection<QuestionNoticeItemViewModel> NormalQuestionItems { get => _NormalQuestionItems; set => Set(() => NormalQuestionItems, ref _NormalQuestionItems, value); }


        private ObservableCollection<QuestionNoticeItemViewModel> _UccnNoticeItems;
        public ObservableCollection<QuestionNoticeItemViewModel> UccnNoticeItems { get => _UccnNoticeItems; set => Set(() => UccnNoticeItems, ref _UccnNoticeItems, value); }

        public System.Windows.Input.ICommand LoadedCommand { get; set; }

        public QuestionNoticeListViewModel()
        {
            _NormalQuestionItems = new ObservableCollection<QuestionNoticeItemViewModel>();
            _UccnNoticeItems = new ObservableCollection<QuestionNoticeItemViewModel>();

            //加载命令
            LoadedCommand = new RelayCommand(LoadedCommandExcute);
        }

        private void LoadedCommandExcute()
        {
            // A later Loaded event does nothing once questions are shown, so returning to the view
            // neither refetches nor duplicates items; an empty question list lets loading run
            // again.
            if (NormalQuestionItems != null && NormalQuestionItems.Count > 0)
            {
                return;
            }

            Task.Factory.StartNew(() =>
            {
                try
                {
                    var myNews = DDIC.Read<NewsModel>(EKey.News);
                    // Only missing notices trigger a refresh, so a cached model that has notices
                    // but no questions is reused. A failed request or an exception leaves the old
                    // cache in place.
                    if (myNews == null || myNews.NoticeList == null || myNews.NoticeList.Count == 0)
                    {
                        var response = WebService.WebNews();
                        if (response.Code == 0)
                        {
                            DDIC.Write(EKey.News, response.Data);
                        }
                    }
                }
                catch
                {

                }

                // The collections are bound to the UI, so they are changed on the dispatcher
                // thread; the task queues this work and does not wait for it.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    NormalQuestionItems.Clear();
                    UccnNoticeItems.Clear();
                    var tmp = DDIC.Read<NewsModel>(EKey.News);
                    // Both lists must be present. If either one is null, nothing is shown and both
                    // collections stay empty after the Clear calls above.
                    if (tmp == null || tmp.NoticeList == null || tmp.QuestionList == null)
                    {
                        return;
                    }
                    // Items are sorted newest Time first before being numbered, so IsEven follows
                    // display order: with three notices, the newest gets true, the next false and
                    // the oldest true.
                    tmp.NoticeList = tmp.NoticeList.OrderByDescending(t => t.Time).ToList();
                    tmp.QuestionList = tmp.QuestionList.OrderByDescending(t => t.Time).ToList();

                    for (int i = 0; i < tmp.NoticeList.Count; i++)
                    {
                        this.UccnNoticeItems.Add(new QuestionNoticeItemViewModel()
                        {
                            Content = tmp.NoticeList[i].Title,
                            JumpUrl = tmp.NoticeList[i].Url,
                            Date = tmp.NoticeList[i].Time,
                            IsEven = (i % 2 == 0),
                        });
                    }
                    for (int i = 0; i < tmp.QuestionList.Count; i++)
                    {
                        this.NormalQuestionItems.Add(new QuestionNoticeItemViewModel()
                        {
                            Content = tmp.QuestionList[i].Title,
                            JumpUrl = tmp.QuestionList[i].Url,
                            Date = tmp.QuestionList[i].Time,
                            IsEven = (i % 2 == 0),
                        });
                    }

                }));

            });
        }
    }
}
