namespace bramerio {
    using GalaSoft.MvvmLight;

    /// <summary>
    /// 添加应用对象视图模型。<br />
    /// add application object view model.
    /// </summary>
    public class ImportApplicationsItemViewModel : ViewModelBase {

        #region Name

        /// <summary>
        /// All properties but Data go through Set, which raises PropertyChanged only when the new
        /// value differs. The name string passed to it must match the property name, or bindings
        /// will not refresh.
        /// </summary>
        string _Name;
        /// <summary>
        /// Gets or sets Name값 <br />
        /// Name property.
        /// </summary>
        public string Name {
            get { return _Name; }
            set {
                Set("Name", ref _Name, value);
            }
        }

        #endregion

        #region Icon

        string _Icon;
        /// <summary>
        /// Gets or sets Icon값 <br />
        /// Icon property.
        /// </summary>
        public string Icon {
            get { return _Icon; }
            set {
                Set("Icon", ref _Icon, value);
            }
        }

        #endregion

        #region IsChecked

        /// <summary>
        /// Starts false, so a new item is unchecked until something sets it.
        /// </summary>
        bool _IsChecked;
        /// <summary>
        /// Gets or sets IsChecked값 <br />
        /// IsChecked property.
        /// </summary>
        public bool IsChecked {
            get { return _IsChecked; }
            set {
                Set("IsChecked", ref _IsChecked, value);
            }
        }

        #endregion

        #region Data

        AppItemModel _Data;
        /// <summary>
        /// Gets or sets Data값 <br />
        /// Data property.
        /// </summary>
        public AppItemModel Data {
            get { return _Data; }
            set {
                // Assigned directly, so replacing Data raises no change notification, and bindings
                // to it do not refresh.
                _Data = value;
            }
        }
        #endregion

        #region Type

        AppItemType _Type;
        /// <summary>
        /// Gets or sets Type값 <br />
        /// Type property.
        /// </summary>
        public AppItemType Type {
            get { return _Type; }
            set {
                Set("Type", ref _Type, value);
            }
        }

        #endregion

    }
}
