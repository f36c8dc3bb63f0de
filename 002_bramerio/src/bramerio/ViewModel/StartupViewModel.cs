/*
 * Makes sure the user agreement is accepted on load: it shows a modal agreement window and
 * requests exit if the agreement is still not accepted. A background task then calls
 * WebService.Initiate and stores the returned domains. If an update is reported and LoadedSelf is
 * false, it stores an UpdateModel and switches to the Update page. Otherwise it stores the clock
 * offset from the server and routes to AutoLogin or Login.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace bramerio
{
    public class StartupViewModel : ViewModelBase
    {
        public System.Windows.Input.ICommand LoadedCommand { get; set; }

        public StartupViewModel()
        {
            //加载命令
            LoadedCommand = new RelayCommand(LoadedCommandExcute);
        }

        private void LoadedCommandExcute()
        {
            //如果尚未同意协议, 就弹出协议窗口
            if (!ServiceLocator.Current.GetInstance<ApplicationViewModel>().IsAgreeAgreement)
            {
                var agreement = new AgreementWindow();
                // The owner is the open MainWindow, or null if there is none; ShowDialog blocks
                // until the agreement window closes, and the flag is then checked again.
                agreement.Owner = System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(x => x.GetType().Equals(typeof(MainWindow)));
                agreement.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                agreement.ShowDialog();
                //如果还没有同意协议, 就退出软件
                if (!ServiceLocator.Current.GetInstance<ApplicationViewModel>().IsAgreeAgreement)
                {
                    Messenger.Default.Send<object>(null, MessengerToken.ExitApp);
                }
            }
            Task.Factory.StartNew(() =>
            {
                //提前获取域名列表和版本更新
                try
                {
                    var response = WebService.Initiate();
                    //保存域名
                    if (response.Data.DomainList != null && response.Data.DomainList.Length > 0)
                    {
                        DDIC.Write(EKey.Domains, response.Data.DomainList);
                    }

                    // A true LoadedSelf suppresses the update page even when the server asks for
                    // one.
                    if (response.Data.Version.NeedUpdate && !DDIC.Read<bool>(EKey.LoadedSelf))
                    {
                        UpdateModel myUpdateModel = new UpdateModel();
                        myUpdateModel.need_update = true;
                        // The hash is taken from the relative download path before Default.Domain
                        // is prefixed to form the full URL.
                        myUpdateModel.Sha1 = UrlHelper.GetSha1(response.Data.Version.DownloadUrl);
                        myUpdateModel.DownloadUrl = Default.Domain + response.Data.Version.DownloadUrl;
                        DDIC.Write(EKey.Update, myUpdateModel);
                        Messenger.Default.Send<object>(ApplicationPageType.Update, MessengerToken.ChangeToOtherWindowPageCommand);
                        return;
                    }
                    else
                    {
                        var timestampResponse = WebService.GetTimestamp();
                        if (timestampResponse.Code == 0 && timestampResponse.Data != null)
                        {
                            var serverTimestamp = DateTime.Parse(timestampResponse.Data.Timestamp);
                            // The offset is local time minus server time in whole seconds. A local
                            // clock 600 s ahead stores 600, while a 200 s gap is under the 300 s
                            // threshold and stores 0.
                            int timeDifferenceSeconds = Convert.ToInt32((DateTime.Now - serverTimestamp).TotalSeconds);
                            if (Math.Abs(timeDifferenceSeconds) < 300)//5分钟的时间戳误差都不修正
                            {
                                timeDifferenceSeconds = 0;
                            }
                            DDIC.Write(EKey.TimeDifferenceSecounds, timeDifferenceSeconds);
                        }
                    }
                }
                catch
                {

                }

                //页面跳转
                bool myIsAutoLogin = DDIC.Read<bool>(EKey.IsAutoLogin);
                // This is reached after any failure above too, so a network error still ends on a
                // login page; AutoLogin needs both the flag and a non-blank token.
                string myLoginToken = DDIC.Read<string>(EKey.AutoLoginToken);
                if (myIsAutoLogin && !string.IsNullOrWhiteSpace(myLoginToken))
                {
                    Messenger.Default.Send<object>(ApplicationPageType.AutoLogin, MessengerToken.ChangeToOtherWindowPageCommand);
                    return;
                }
                Messenger.Default.Send<object>(ApplicationPageType.Login, MessengerToken.ChangeToOtherWindowPageCommand);
            });
        }
    }
}
