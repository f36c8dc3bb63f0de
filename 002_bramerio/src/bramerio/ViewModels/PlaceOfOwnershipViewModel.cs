namespace bramerio {
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using IPLib;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// 归属地视图模型。<br />
    /// place of ownership view model.
    /// </summary>
    public class PlaceOfOwnershipViewModel : ViewModelBase {

        #region IsBusy

        private bool _IsBusy;
        /// <summary>
        /// Gets or sets IsBusy값 <br />
        /// IsBusy property.
        /// </summary>
        public bool IsBusy {
            get { return _IsBusy; }
            set {
                Set("IsBusy", ref _IsBusy, value);
            }
        }

        #endregion

        #region Text

        private string _Text;
        /// <summary>
        /// Gets or sets Text값 <br />
        /// Text property.
        /// </summary>
        public string Text {
            get { return _Text; }
            set {
                Set("Text", ref _Text, value);
            }
        }

        #endregion

        #region LoadedCommand

        public ICommand LoadedCommand { get; set; }
        private void LoadedCommandExcute() {
            // The busy flag and status text are set on the calling thread before the work starts.
            IsBusy = true;
            Text = "检测资源文件中";
            // The command runs on a worker thread, so Text and IsBusy change off the UI thread.
            Task.Factory.StartNew(() => {
                try {
                    string msg = CommandHelper.Command(Global.LogiPath, "");
                    Text = msg;
                } catch {
                    // Any exception is swallowed and replaced by a fixed failure message.
                    Text = "很抱歉, 关联失败！";
                }
                // Reached after both success and failure, so the busy flag always clears.
                IsBusy = false;
            });
        }
        #endregion

        #region RetestCommand

        public ICommand RetestCommand { get; set; }
        private void RetestCommandExcute() {
            // Retest repeats the whole load flow, including the busy flag and status text.
            LoadedCommandExcute();
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaceOfOwnershipViewModel" /> class. <br />
        /// PlaceOfOwnershipViewModel inital.
        /// </summary>
        public PlaceOfOwnershipViewModel() {
            LoadedCommand = new RelayCommand(LoadedCommandExcute);
            RetestCommand = new RelayCommand(RetestCommandExcute);
        }
    }
}
