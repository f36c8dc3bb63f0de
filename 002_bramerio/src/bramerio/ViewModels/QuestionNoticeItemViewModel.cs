namespace bramerio {
    using GalaSoft.MvvmLight;

    /// <summary>
    /// 问题通知框视图模型。<br />
    /// question notice item view model.
    /// </summary>
    public class QuestionNoticeItemViewModel : ViewModelBase {

        #region Content

        private string _Content;
        /// <summary>
        /// Gets or sets Content값 <br />
        /// Content property.
        /// </summary>
        public string Content {
            get { return _Content; }
            set {
                Set("Content", ref _Content, value);
            }
        }

        #endregion

        #region Date

        /// <summary>
        /// Date is kept as plain text, and no format is checked here.
        /// </summary>
        private string _Date;
        /// <summary>
        /// Gets or sets Date값 <br />
        /// Date property.
        /// </summary>
        public string Date {
            get { return _Date; }
            set {
                Set("Date", ref _Date, value);
            }
        }

        #endregion

        #region JumpUrl

        /// <summary>
        /// JumpUrl has no default and stays null until assigned.
        /// </summary>
        private string _JumpUrl;
        /// <summary>
        /// Gets or sets JumpUrl값 <br />
        /// JumpUrl property.
        /// </summary>
        public string JumpUrl {
            get { return _JumpUrl; }
            set {
                Set("JumpUrl", ref _JumpUrl, value);
            }
        }

        #endregion

        #region IsEven

        private bool _IsEven;
        /// <summary>
        /// Gets or sets IsEven값 <br />
        /// IsEven property.
        /// </summary>
        public bool IsEven {
            get { return _IsEven; }
            set {
                Set("IsEven", ref _IsEven, value);
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionNoticeItemViewModel" /> class. <br />
        /// QuestionNoticeItemViewModel inital.
        /// </summary>
        public QuestionNoticeItemViewModel() {
            // The field is assigned directly, so no PropertyChanged is raised during construction.
            // Items default to even (true) instead of the bool default of false.
            _IsEven = true;
        }
    }
}
