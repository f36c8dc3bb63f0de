/*
 * Represents one notice entry with display text and the link it points to; both properties go
 * through MvvmLight's Set, which raises PropertyChanged only when the new value differs from the
 * stored one, so bound views update on real changes.
 */
namespace bramerio
{
    /// <summary>
    /// 公告项目 视图模型
    /// </summary>
    public class NoticeItemViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string _Content;
        /// <summary>
        /// 内容
        /// </summary>
        public string Content
        {
            get
            {
                return _Content;
            }
            set
            {
                Set(() => Content, ref _Content, value);
            }
        }

        private string _JumpLink;
        /// <summary>
        /// 跳转的链接
        /// </summary>
        public string JumpLink
        {
            get
            {
                return _JumpLink;
            }
            set
            {
                Set(() => JumpLink, ref _JumpLink, value);
            }
        }

        public NoticeItemViewModel()
            : base()
        {

        }
    }
}
