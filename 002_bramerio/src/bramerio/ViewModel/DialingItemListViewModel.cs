/*
 * Builds a searchable list of country dialing codes for selection. The constructor loads entries
 * from an embedded XML resource through GetDialingItemList, keeps them in AllItems, and shows a
 * copy in Items. Setting SearchContent to a new value rebuilds Items by filtering AllItems, so
 * AllItems must be filled before any search runs. The chosen entry's dialing code is written
 * through DDIC whenever a selection is made, starting with the first entry at construction.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using System.Linq;

namespace bramerio
{
    public class DialingItemListViewModel : ViewModelBase
    {
        /// <summary>
        /// RestartSearch replaces this bound list as a whole rather than editing it in place, which
        /// raises one change notification for Items.
        /// </summary>
        ObservableCollection<DialingItemViewModel> _Items;
        public ObservableCollection<DialingItemViewModel> Items
        {
            get { return _Items; }
            set { Set(() => Items, ref _Items, value); }
        }
        /// <summary>
        /// Full unfiltered list; each search filters from this one, not from Items.
        /// </summary>
        List<DialingItemViewModel> _AllItems;
        public List<DialingItemViewModel> AllItems
        {
            get { return _AllItems; }
            set { _AllItems = value; }
        }
        string _SearchContent;
        public string SearchContent
        {
            get { return _SearchContent; }
            set 
            {
                // Only a changed value starts a new search, so setting the same text again does
                // not rebuild Items.
                if (_SearchContent != value)
                {
                    Set(() => SearchContent, ref _SearchContent, value);
                    RestartSearch();
                }
                Set(() => SearchContent, ref _SearchContent, value);
            }
        }
        DialingItemViewModel _SelectItem;
        public DialingItemViewModel SelectItem
        {
            get { return _SelectItem; }
            set { Set(() => SelectItem, ref _SelectItem, value); }
        }

        public DialingItemListViewModel()
        {
            // Starts as empty rather than null so that RestartSearch can call Contains and ToLower
            // on it.
            _SearchContent = "";
            ChangeSelectItemCommand = new RelayCommand<object>(ChangeSelectItemCommandExcute);
            AllItems = GetDialingItemList();
            Items = new ObservableCollection<DialingItemViewModel>(AllItems);
            // Needs at least one loaded entry; after pinning, the first entry becomes the default
            // selection.
            SelectItem = Items[0];
            DDIC.Write(EKey.DialingCode, SelectItem.DialingCode);
        }

        public ICommand ChangeSelectItemCommand { get; set; }
        private void ChangeSelectItemCommandExcute(object value)
        {
            // Any command parameter that is not a DialingItemViewModel leaves the selection
            // unchanged.
            DialingItemViewModel item = value as DialingItemViewModel;
            if (item == null)
            {
                return;
            }
            SelectItem = item as DialingItemViewModel;
            DDIC.Write(EKey.DialingCode, SelectItem.DialingCode);
        }

        private void RestartSearch()
        {
            List<DialingItemViewModel> Result = new List<DialingItemViewModel>();
            foreach (var item in AllItems)
            {
                // Name and code match case-sensitively and the abbreviation case-insensitively, so
                // "us" finds "US"; an empty search matches every entry.
                if (item.CountryChineseName.Contains(SearchContent) || item.DialingCode.Contains(SearchContent) || item.Abbreviation.ToLower().Contains(SearchContent.ToLower()))
                {
                    Result.Add(item);
                }
            }
            Items = new ObservableCollection<DialingItemViewModel>(Result);
        }

        private List<DialingItemViewModel> GetDialingItemList()
        {
            List<XmlDialingItemModel> ItemList = XmlHelper.Read<XmlDialingItemListModel>(Resource.CountryList).DialingItemList;
            // Entries are first sorted alphabetically by Chinese name, before the pinning below
            // reorders the front of the list.
            List<DialingItemViewModel> AllItems = ItemList.Select(item => new DialingItemViewModel() { CountryChineseName = item.ChineseName, Abbreviation = item.Abbreviation, DialingCode = item.DialingCode }).OrderBy(u => u.CountryChineseName).ToList();
            // These abbreviations are pinned ahead of the sorted rest, in this order: each one
            // found is removed and reinserted at index k, so "CN" ends at 0, "HK" at 1, and so on.
            string[] values = new string[] { "CN", "HK", "TW", "MO", "US", "KP", "KR", "JP" };
            for (int k = 0; k < values.Length; k++)
            {
                for (int i = 0; i < AllItems.Count; i++)
                {
                    if (AllItems[i].Abbreviation == values[k])
                    {
                        var temp = AllItems[i];
                        AllItems.RemoveAt(i);
                        AllItems.Insert(k, temp);
                        break;
                    }
                }
            }
            //删除所有为空的item
            for (int i = 0; i < AllItems.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(AllItems[i].CountryChineseName) || string.IsNullOrWhiteSpace(AllItems[i].Abbreviation) || string.IsNullOrWhiteSpace(AllItems[i].DialingCode))
                {
                    AllItems.RemoveAt(i);
                    // Steps back so the same index is checked again, since RemoveAt shifted the
                    // next entry into it.
                    i--;
                }
            }
            return AllItems;
        }
    }
}
