/*
 * Builds the list of applications offered for import. On load it puts an "add" placeholder row in
 * the list, then scans the user and common desktop folders on a background task for .lnk shortcuts
 * whose targets are .exe files, and adds each one through the UI dispatcher. AddItemCommand adds
 * files the user picks, and SelectAllCommand copies IsSelectAll onto every row. ImportCommand
 * merges the checked rows into the array stored under EKey.Processes and sends an update message.
 * IsLoaded is shared by the UI thread, the scan task and queued callbacks, so unloading stops the
 * scan and drops pending additions.
 */
namespace bramerio {
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    /// <summary>
    /// 添加应用视图模型。<br />
    /// add application view model.
    /// </summary>
    public class ImportApplicationsViewModel : ViewModelBase {

        public ImportApplicationsViewModel() {
            // Starting true means desktop items found by the scan start checked. The backing field
            // is set directly, so construction raises no change notification.
            _IsSelectAll = true;
            Items = new ObservableCollection<ImportApplicationsItemViewModel>();
            LoadedCommand = new RelayCommand(LoadedCommandExcute);
            SelectAllCommand = new RelayCommand(SelectAllCommandExcute);
            ImportCommand = new RelayCommand(ImportCommandExcute);
            AddItemCommand = new RelayCommand(AddItemCommandExcute);
            UnLoadedCommand = new RelayCommand(UnLoadedCommandExcute);
        }

        #region Items

        private ObservableCollection<ImportApplicationsItemViewModel> _Items;
        /// <summary>
        /// Gets or sets Items값 <br />
        /// Items property.
        /// </summary>
        public ObservableCollection<ImportApplicationsItemViewModel> Items {
            get { return _Items; }
            set {
                Set("Items", ref _Items, value);
            }
        }

        #endregion

        #region IsLoaded

        /// <summary>
        /// Written by the load and unload commands on the UI thread, and read by the background
        /// scan and queued dispatcher callbacks. It is the only way to stop LoadFiles.
        /// </summary>
        bool _IsLoaded;
        /// <summary>
        /// Gets or sets IsLoaded값 <br />
        /// IsLoaded property.
        /// </summary>
        private bool IsLoaded {
            get { return _IsLoaded; }
            set {
                _IsLoaded = value;
            }
        }

        #endregion

        #region LoadedCommand

        public ICommand LoadedCommand { get; set; }
        private void LoadedCommandExcute() {
            IsLoaded = true;
            // Clearing before adding the placeholder leaves the placeholder as the last row, which
            // AddItem relies on.
            Items.Clear();
            AddItem(new ImportApplicationsItemViewModel() { Type = AppItemType.Add });
            // If scanning the first folder throws, the empty catch swallows it and the common
            // desktop is not scanned.
            Task.Factory.StartNew(() => {
                try {
                    LoadFiles(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                    LoadFiles(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory));
                } catch {
                }
            });
        }
        #endregion

        #region UnLoadedCommand

        public ICommand UnLoadedCommand { get; set; }
        private void UnLoadedCommandExcute() {
            // LoadFiles stops at its next check, and callbacks already queued skip their add.
            IsLoaded = false;
        }

        #endregion

        #region IsSelectAll

        bool _IsSelectAll;
        /// <summary>
        /// Gets or sets IsSelectAll값 <br />
        /// IsSelectAll property.
        /// </summary>
        public bool IsSelectAll {
            get { return _IsSelectAll; }
            set {
                Set("IsSelectAll", ref _IsSelectAll, value);
            }
        }

        #endregion

        #region SelectAllCommand

        public ICommand SelectAllCommand { get; set; }
        /// <summary>
        /// Copies the current IsSelectAll value rather than toggling it, and also sets the
        /// placeholder row.
        /// </summary>
        private void SelectAllCommandExcute() {
            foreach (var item in Items) {
                item.IsChecked = IsSelectAll;
            }
        }
        #endregion

        #region ImportCommand

        public ICommand ImportCommand { get; set; }
        private void ImportCommandExcute() {
            // A null stored array becomes an empty list, so the first import simply appends.
            List<AppItemModel> apps = new List<AppItemModel>(DDIC.Read<AppItemModel[]>(EKey.Processes) ?? new AppItemModel[0]);
            foreach (var item in Items) {
                if (item.Type == AppItemType.Add) {
                    continue;
                }
                if (item.IsChecked == false) {
                    continue;
                }
                // Rows match stored entries by Data.Name. A matched entry keeps its place and
                // takes only NickName, ExcessAPPs and Icon; otherwise the row's model is appended.
                // Example: stored [A, B] with checked rows A and C gives [A updated, B, C]. Two
                // checked rows with one name append once, then the second updates that entry.
                bool isFound = false;
                foreach (var app in apps) {
                    if (item.Data.Name != app.Name) {
                        continue;
                    }
                    app.NickName = item.Data.NickName;
                    app.ExcessAPPs = item.Data.ExcessAPPs;
                    app.Icon = item.Data.Icon;
                    isFound = true;
                    break;
                }
                if (!isFound) {
                    apps.Add(item.Data);
                }
            }
            // The whole merged array is written back, then a null payload is sent on
            // UpdateProxyProgramCommand.
            DDIC.Write(EKey.Processes, apps.ToArray());
            Messenger.Default.Send<object>(null, MessengerToken.UpdateProxyProgramCommand);
        }

        #endregion

        #region AddItemCommand

        public ICommand AddItemCommand { get; set; }
        private void AddItemCommandExcute() {
            string[] paths = ChoiceFileDialogHelper.GetFileNames("选择可执行文件或快捷方式", "(*.exe,*.lnk)|*.exe;*.lnk");
            // A null or empty result means nothing was chosen.
            if (paths == null || paths.Length == 0) {
                return;
            }
            try {
                foreach (var path in paths) {
                    FileInfo fileInfo = new FileInfo(path);
                    // A .url path calls DialogManager.Steam() and returns, so the remaining
                    // selected paths are not processed.
                    if (fileInfo.Extension == ".url") {
                        DialogManager.Steam();
                        return;
                    }
                    AppItemModel model = APPsItemModelHelper.GetAPPsItemModel(path);
                    // Paths the helper cannot turn into a model are skipped.
                    if (model == null) {
                        continue;
                    }
                    bool isFound = false;
                    // Duplicates are checked by Data.Name against rows already in Items. The
                    // placeholder, whose Data is never set, is skipped.
                    foreach (var item in Items) {
                        if (item.Type == AppItemType.Add) {
                            continue;
                        }
                        if (item.Data.Name == model.Name) {
                            isFound = true;
                            break;
                        }
                    }
                    if (isFound) {
                        continue;
                    }
                    // Added through the dispatcher, always checked, and shown under model.Name
                    // rather than a nickname.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        AddItem(new ImportApplicationsItemViewModel() { Name = model.Name, Icon = model.Icon, Data = model, IsChecked = true, Type = AppItemType.Normal });
                    }));
                }
            } catch {
            }
        }

        #endregion

        /// <summary>
        /// Reads only the top-level files of dir. Each file has its own try, so one bad shortcut
        /// does not stop the rest.
        /// </summary>
        private void LoadFiles(string dir) {
            string[] paths = Directory.GetFiles(dir);
            foreach (var path in paths) {
                try {
                    FileInfo linkInfo = new FileInfo(path);
                    if (linkInfo.Extension != ".lnk") {
                        continue;
                    }
                    // The shortcut is resolved to its target, and only .exe targets are kept,
                    // except the one named executable.
                    string nPath = FileHelper.GetLinkFileRealPath(path);
                    FileInfo info = new FileInfo(nPath);
                    if (info.Extension != ".exe") {
                        continue;
                    }
                    if (info.Name == "Renrelix.exe") {
                        continue;
                    }
                    AppItemModel model = APPsItemModelHelper.GetAPPsItemModel(nPath);
                    // Both extension strings are removed from the shortcut's file name. Example:
                    // "Game.exe.lnk" becomes "Game.exe" after ".lnk" goes, then "Game" after
                    // ".exe" goes.
                    model.NickName = linkInfo.Name.Replace(linkInfo.Extension, "").Replace(info.Extension, "");
                    // Checked here to stop the scan after unload, and again inside the callback to
                    // drop items queued before the unload.
                    if (!IsLoaded) {
                        break;
                    }
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        if (!IsLoaded) {
                            return;
                        }
                        // IsChecked takes IsSelectAll as it is when the callback runs, not when
                        // the file was found.
                        AddItem(new ImportApplicationsItemViewModel() { Name = model.NickName, Icon = model.Icon, Data = model, IsChecked = IsSelectAll, Type = AppItemType.Normal });
                    }));
                } catch {
                }
            }
        }

        /// <summary>
        /// Inserting at Count - 1 keeps the placeholder last. Example: [X, Add] plus Y gives [X, Y,
        /// Add]. An empty list appends instead, which is how the placeholder itself goes in.
        /// </summary>
        private void AddItem(ImportApplicationsItemViewModel model) {
            if (Items.Count > 0) {
                Items.Insert(Items.Count - 1, model);
            } else {
                Items.Add(model);
            }
        }
    }
}
