/*
 * Handles QR-code login. It fetches a token to display, then a background thread polls
 * WebService.QRTokenLogin with that token once a second. When the server accepts the token, the
 * returned data is sent under MessengerToken.LoginSuccessfully, the same channel LoginViewModel
 * handles. IsExpire gates polling: a successful token fetch sets it false, and the expiry and
 * error codes set it true. Loaded starts the thread, and UnLoaded aborts it and nulls
 * PollingThread, which is also the loop's exit condition.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Threading;
using System.Windows.Input;

namespace bramerio
{
    public class QRCodeLoginViewModel : ViewModelBase
    {
        #region Property
        /// <summary>
        /// Holds placeholder text until the first token arrives.
        /// </summary>
        private string _Token;
        public string Token
        {
            get { return _Token; }
            set { Set(() => Token, ref _Token, value); }
        }

        private bool _Updating;
        public bool Updating
        {
            get { return _Updating; }
            set { Set(() => Updating, ref _Updating, value); }
        }

        private bool _IsExpire;
        public bool IsExpire
        {
            get { return _IsExpire; }
            set { Set(() => IsExpire, ref _IsExpire, value); }
        }

        public Thread PollingThread { get; set; }
        #endregion

        #region Command
        public QRCodeLoginViewModel()
        {
            _Token = "点击更新";
            // Starting as expired keeps the poll loop idle until a token fetch succeeds.
            _IsExpire = true;

            LoadedCommand = new RelayCommand(LoadedCommandExcute);
            UpdateTokenCommand = new RelayCommand(UpdateTokenCommandExcute);
            UnLoadedCommand = new RelayCommand(UnLoadedCommandExcute);
        }

        public ICommand LoadedCommand { get; set; }

        private void LoadedCommandExcute()
        {
            // The fetch is asynchronous, so the thread below starts while IsExpire is still true
            // and only sleeps until the token lands.
            UpdateTokenCommandExcute();
            try
            {
                PollingThread = new Thread(PollingExcute);
                PollingThread.IsBackground = true;
                PollingThread.Start();
            }
            catch
            {
            }
        }

        public ICommand UnLoadedCommand { get; set; }

        private void UnLoadedCommandExcute()
        {
            try
            {
                // Setting PollingThread to null also makes the polling loop's condition false.
                PollingThread.Abort();
                PollingThread = null;
            }
            catch
            {
            }
        }

        private void PollingExcute()
        {
            try
            {
                while (PollingThread != null)
                {
                    // The one-second sleep comes before every check. While IsExpire is true, each
                    // pass does nothing but sleep.
                    Thread.Sleep(1000);
                    if (!IsExpire)
                    {
                        try
                        {
                            var model = WebService.QRTokenLogin(Token);
                            // Code 0 ends the loop after sending the data. Code 3361 only marks
                            // the token expired, so polling idles until UpdateTokenCommand runs.
                            // Code 3362 keeps polling the same token.
                            if (model.Code == 0)
                            {
                                Messenger.Default.Send<object>(model.Data, MessengerToken.LoginSuccessfully);
                                break;
                            }
                            else if (model.Code == 3361)
                            {
                                IsExpire = true;
                            }
                            else if (model.Code == 3362)
                            {
                                continue;
                            }
                            else if (model.Code == 3288)
                            {
                                // Here and in the final branch, the token is marked expired and a
                                // fresh one is requested. When it arrives, polling resumes.
                                DialogManager.Show("login expire", UIMessage.ScanCodeFail, null);
                                IsExpire = true;
                                UpdateTokenCommandExcute();
                            }
                            else
                            {
                                DialogManager.Show(model.Msg, UIMessage.ScanCodeFail, null);
                                IsExpire = true;
                                UpdateTokenCommandExcute();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                LOG.DEBUG("线程运行结束");
            }
            catch
            {
            }
        }

        public ICommand UpdateTokenCommand { get; set; }

        private void UpdateTokenCommandExcute()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                ViewModelBaseHelper.RunCommand(this, () => Updating, () =>
                {
                    // Only Code 0 changes state. If the fetch fails, Token and IsExpire stay as
                    // they were, so an expired token keeps polling idle.
                    var model = WebService.GetQRToken();
                    if (model.Code == 0)
                    {
                        Token = model.Data.Token;
                        IsExpire = false;
                    }
                });
            });
        }
        #endregion
    }
}
