/*
 * Keeps a user-managed list of launchable programs. AppViewModel reads stored AppItemModel records
 * into Items, wraps each in an AppItemViewModel for display, and writes the whole list back after
 * each add or delete. Loading runs on LoadedCommand and again whenever an
 * UpdateProxyProgramCommand message arrives, and each load replaces Items with a fresh collection.
 * IsEmpty is updated after each change so the view can show an empty state.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.IO;

namespace bramerio
{
    public class AppItemViewModel : ViewModelBase
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { Set(nameof(Name), ref _Name, value); }
        }

        private string _Icon;
        public string Icon
        {
            get { return _Icon; }
            set { Set(nameof(Icon), ref _Icon, value); }
        }

        /// <summary>
        /// Holds the stored record this item was built from; Save writes these records back, so
        /// edits to Name or Icon alone are never persisted.
        /// </summary>
        private AppItemModel _Data;

        public AppItemModel Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        public AppItemViewModel(AppItemModel appItem)
        {
            Data = appItem;
            // A blank or whitespace NickName falls back to Name, so a NickName of "  " shows the
            // model's Name.
            Name = string.IsNullOrWhiteSpace(appItem.NickName) ? appItem.Name : appItem.NickName;
            Icon = appItem.Icon;
        }
    }

    public class AppViewModel : ViewModelBase
    {
        private ObservableCollection<AppItemViewModel> _Items;
        public ObservableCollection<AppItemViewModel> Items
        {
            get { return _Items; }
            set { Set(nameof(Items), ref _Items, value); }
        }

        private bool _IsEmpty;
        public bool IsEmpty
        {
            get { return _IsEmpty; }
            set { Set(nameof(IsEmpty), ref _IsEmpty, value); }
        }

        public AppViewModel()
        {
            DeleteCommand = new RelayCommand<object>(DeleteCommandExcute);
            LoadedCommand = new RelayCommand(LoadedCommandExcute);
            AddItemCommand = new RelayCommand(AddItemCommandExcute);
            // Any sender of this message makes the list re-read storage, discarding the in-memory
            // Items and replacing them.
            Messenger.Default.Register<object>(this, MessengerToken.UpdateProxyProgramCommand, v => LoadedCommandExcute());
        }

        private ICommand _LoadedCommand;
        public ICommand LoadedCommand
        {
            get { return _LoadedCommand; }
            set { _LoadedCommand = value; }
        }

        private void LoadedCommandExcute()
        {
            var apps = DDIC.Read<AppItemModel[]>(EKey.Processes);
            // A new collection is assigned rather than the old one cleared, so the Items setter
            // raises a change and bindings pick up the new instance.
            Items = new ObservableCollection<AppItemViewModel>();
            foreach (var app in apps)
            {
                Items.Add(new AppItemViewModel(app));
            }
            IsEmpty = Items.Count == 0;
        }

        private ICommand _AddItemCommand;
        public ICommand AddItemCommand
        {
            get { return _AddItemCommand; }
            set { _AddItemCommand = value; }
        }

        private void AddItemCommandExcute()
        {
            // A cancelled dialog gives null or no names, and either case leaves the list
            // unchanged.
            var fileNames = ChoiceFileDialogHelper.GetFileNames("启动添加.exe", "启动程序(*.exe)|*.exe");
            if (fileNames == null || fileNames.Length == 0)
                return;
            try
            {
                foreach (var fileName in fileNames)
                {
                    var info = new FileInfo(fileName);
                    // A .url selection hands off to DialogManager and ends the whole batch, so
                    // files after it are skipped while earlier additions stay saved.
                    if (info.Extension == ".url")
                    {
                        DialogManager.Steam();
                        return;
                    }
                    var item = APPsItemModelHelper.GetAPPsItemModel(fileName);
                    if (item == null) continue;
                    // Duplicates are matched on the model's Name, not the displayed nickname.
                    bool isFound = false;
                    foreach (var i in Items)
                    {
                        if (i.Data.Name == item.Name) { isFound = true; break; }
                    }
                    if (isFound) continue;
                    Items.Add(new AppItemViewModel(item));
                    // Saving after each added item means additions made before any exception stay
                    // stored; the empty catch then just ends the loop.
                    Save();
                    IsEmpty = false;
                }
            }
            catch
            {

            }
           
        }

        private ICommand _DeleteCommand;
        public ICommand DeleteCommand
        {
            get { return _DeleteCommand; }
            set { _DeleteCommand = value; }
        }

        private void DeleteCommandExcute(object value)
        {
            // Only a string argument is handled, and it is compared to the displayed Name (the
            // nickname when set). The first match is removed, and Save runs even when nothing
            // matched.
            if (!(value is string path))
                return;
            foreach (var item in Items)
            {
                if (item.Name == path)
                {
                    Items.Remove(item);
                    break;
                }
            }
            IsEmpty = Items.Count == 0;
            Save();
        }

        private void Save()
        {
            // Rebuilds the model list in Items order and overwrites the whole stored list under
            // EKey.Processes.
            var v = new List<AppItemModel>();
            foreach (var item in Items)
                v.Add(item.Data);
            DDIC.Write(EKey.Processes, v);
        }
    }
}
