/*
 * Holds the chosen acceleration pattern for a view. The load command receives the pattern as its
 * parameter. If the pattern is Apps and no applications are stored under EKey.Processes, it opens
 * the desktop import dialog modally over the main window. The confirm command stores the pattern
 * and broadcasts it through the messenger.
 */
namespace bramerio {
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// 模式视图模型。<br />
    /// pattern view model.
    /// </summary>
    public class PatternViewModel : ViewModelBase {

        #region Type

        private AccelerationPatternType _Type;
        /// <summary>
        /// Gets or sets Type값 <br />
        /// Type property.
        /// </summary>
        public AccelerationPatternType Type {
            get { return _Type; }
            set {
                Set("Type", ref _Type, value);
            }
        }

        #endregion

        #region App

        private AppViewModel _App;
        /// <summary>
        /// Gets or sets App값 <br />
        /// App property.
        /// </summary>
        public AppViewModel App {
            get { return _App; }
            set {
                Set("App", ref _App, value);
            }
        }

        #endregion

        #region LoadedCommnad

        public ICommand LoadedCommnad { get; set; }
        /// <summary>
        /// A parameter that is not an AccelerationPatternType, null included, is ignored: Type
        /// stays unchanged and no dialog opens.
        /// </summary>
        private void LoadedCommnadExcute(object value) {
            if (value is AccelerationPatternType) {
                Type = (AccelerationPatternType)value;
            } else {
                return;
            }
            // The task only queues work back onto the dispatcher, so the stored-array read and the
            // modal dialog both run on the UI thread. The dialog opens only when the array is null
            // or empty and Type is Apps at that moment.
            Task.Factory.StartNew(() => { Application.Current.Dispatcher.BeginInvoke(new Action(() => { AppItemModel[] apps = DDIC.Read<AppItemModel[]>(EKey.Processes); if (apps == null || apps.Length == 0) { if (Type == AccelerationPatternType.Apps) { ImportDesktopApplicationsWindow dialog = new ImportDesktopApplicationsWindow() { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }; dialog.ShowDialog(); } } })); });
        }

        #endregion

        #region ConfirmCommand

        public ICommand ConfirmCommand { get; set; }
        private void ConfirmCommandExcute() {
            // Writes the pattern to storage, then sends Type as the payload on
            // ChangeCurrentAccelerationPatternCommand.
            DDIC.Write(EKey.CurrentAccelerationPattern, Type);
            Messenger.Default.Send<object>(Type, MessengerToken.ChangeCurrentAccelerationPatternCommand);
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PatternViewModel" /> class. <br />
        /// PatternViewModel inital.
        /// </summary>
        public PatternViewModel() {
            App = new AppViewModel();
            // Uses the object-parameter form of RelayCommand so the view can pass the pattern,
            // which the handler then type-checks.
            LoadedCommnad = new RelayCommand<object>(LoadedCommnadExcute);
            ConfirmCommand = new RelayCommand(ConfirmCommandExcute);
        }
    }
}
