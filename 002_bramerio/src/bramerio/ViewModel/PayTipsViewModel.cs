/*
 * Decides whether a payment tip is visible. IsTips is true only while IsNeedTips is set and the
 * tip hasn't been closed. IsClosed and IsNeedTips raise no change notifications, so UpdateTips
 * must be called after changing them.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace bramerio
{
    public class PayTipsViewModel : ViewModelBase
    {
        private bool _IsTips;
        public bool IsTips
        {
            get { return _IsTips; }
            set { Set(nameof(IsTips), ref _IsTips, value); }
        }

        private bool _IsClosed;
        public bool IsClosed
        {
            get { return _IsClosed; }
            set { _IsClosed = value; }
        }

        private bool _IsNeedTips;
        public bool IsNeedTips
        {
            get { return _IsNeedTips; }
            set { _IsNeedTips = value; }
        }

        public PayTipsViewModel()
        {
            // Tips are wanted by default, but IsTips stays false until UpdateTips first runs.
            IsNeedTips = true;
            CloseCommand = new RelayCommand(CloseCommandExcute);
        }

        public void UpdateTips()
        {
            if (!IsClosed && IsNeedTips)
            {
                IsTips = true;
            }
            else
            {
                IsTips = false;
            }
        }

        private ICommand _CloseCommand;
        public ICommand CloseCommand
        {
            get { return _CloseCommand; }
            set { _CloseCommand = value; }
        }

        /// <summary>
        /// Nothing here resets IsClosed, so once closed, later UpdateTips calls keep IsTips false
        /// for this instance.
        /// </summary>
        private void CloseCommandExcute()
        {
            IsClosed = true;
            UpdateTips();
        }
    }
}
