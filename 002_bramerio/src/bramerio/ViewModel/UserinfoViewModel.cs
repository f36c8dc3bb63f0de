/*
 * Supplies the bindable account summary for the current user: nickname, package, expiry date and
 * flags, trial time, time left and the expiry payment tip. UpdateUserinfo recopies every value
 * from DDIC.Read each time it runs. It runs when the view fires LoadedCommand and whenever an
 * UpdateUserinfo message arrives, and a LoginSuccessfully message reopens the tip. Setters go
 * through Set, so PropertyChanged fires only when a value actually changes.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Window = System.Windows.Window;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace bramerio
{
    public class UserinfoViewModel : ViewModelBase
    {
        private string _Username;
        public string Username
        {
            get { return _Username; }
            set { Set(() => Username, ref _Username, value); }
        }

        private string _PackageType;
        public string PackageType
        {
            get { return _PackageType; }
            set { Set(() => PackageType, ref _PackageType, value); }
        }

        private string _Date;
        public string Date
        {
            get { return _Date; }
            set { Set(() => Date, ref _Date, value); }
        }

        private bool _IsExpired;
        public bool IsExpired
        {
            get { return _IsExpired; }
            set { Set(() => IsExpired, ref _IsExpired, value); }
        }

        private bool _InviteOpen;
        public bool InviteOpen
        {
            get { return _InviteOpen; }
            set { Set(() => InviteOpen, ref _InviteOpen, value); }
        }

        private int _TotoLastTime;

        public int TotoLastTime
        {
            get { return _TotoLastTime; }
            set { Set(() => TotoLastTime, ref _TotoLastTime, value); }
        }


        private bool _IsShowLastTime;

        public bool IsShowLastTime
        {
            get { return _IsShowLastTime; }
            set { Set(() => IsShowLastTime, ref _IsShowLastTime, value); }
        }


        private TimeSpan _SurplusTime;
        public TimeSpan SurplusTime
        {
            get { return _SurplusTime; }
            set { Set(() => SurplusTime, ref _SurplusTime, value); }
        }


        private bool _IsOnTrial;

        public bool IsOnTrial
        {
            get { return _IsOnTrial; }
            set { Set(() => IsOnTrial, ref _IsOnTrial, value); }
        }

        private PayTipsViewModel _ExpiredPayTips;

        public PayTipsViewModel ExpiredPayTips
        {
            get { return _ExpiredPayTips; }
            set { Set(() => ExpiredPayTips, ref _ExpiredPayTips, value); }
        }

        private ICommand _LoadedCommand;
        public ICommand LoadedCommand
        {
            get { return _LoadedCommand; }
            set { _LoadedCommand = value; }
        }

        #region 构造方法
        /// <summary>
        /// Initializes a new instance of the UserinfoViewModel class.
        /// </summary>
        public UserinfoViewModel()
        {
            // Starts at zero so bindings show no time left until a parsable expiry date has been
            // read.
            _SurplusTime = new TimeSpan(0);

            LoadedCommand = new RelayCommand(LoadedCommandExcute);
            
            ExpiredPayTips = new PayTipsViewModel();
            // The message payload is ignored; the token alone triggers a full reload.
            Messenger.Default.Register<object>(this, MessengerToken.UpdateUserinfo, UpdateUserinfo);
            Messenger.Default.Register<object>(this, MessengerToken.LoginSuccessfully,
                (sender) => ExpiredPayTips.IsClosed = false);
        }
        #endregion


        private void LoadedCommandExcute()
        {
            UpdateUserinfo(null);

        }
        #region 更新数据
        private void UpdateUserinfo(object value)
        {
            UserInfoModel userinfo = DDIC.Read<UserInfoModel>(EKey.Userinfo);
            Username = userinfo.Nickname;
            PackageType = userinfo.ProductName;
            Date = userinfo.ExpireDate;
            IsExpired = userinfo.IsExpire;
            InviteOpen = DDIC.Read<bool>(EKey.InvitationOpen);
            TotoLastTime = userinfo.FreeTime;//处于试用期的时间
            // IsShowLastTime is only ever set to true here, so once shown it stays true for the
            // life of this instance.
            if (TotoLastTime > 0)
            {
                IsShowLastTime = true;
            }
            //普通购买时间的计算



            DateTime time;
            // When ExpireDate does not parse, SurplusTime keeps its previous value.
            if (DateTime.TryParse(userinfo.ExpireDate, out time))
            {

                // The stored difference is applied as seconds and subtracted from the local clock
                // to estimate server time. For example, a value of 30 at local 12:00:30 gives
                // 12:00:00, so an expiry of 13:00:00 leaves SurplusTime at one hour, and an expiry
                // already past gives a negative span.
                int milliSeconds = DDIC.Read<int>(EKey.TimeDifferenceSecounds);
                DateTime serverTime = DateTime.Now;
                serverTime = serverTime.AddSeconds(0 - milliSeconds);
                SurplusTime = time - serverTime;
            }
            //处于试用期
            if (userinfo.IsExpire && userinfo.FreeTime > 0)
            {

                // Reached only when the paid period has expired and free time remains.
                IsOnTrial = true;

            }
            else
            {

                IsOnTrial = false;
            }


            //控制即将到期提醒显示与否

            if (!IsOnTrial && TotoLastTime <= 0 && IsExpired )
            {
                // The tip is needed only for an expired account with no trial and no free time.
                // For example, IsExpire true with FreeTime 0 sets it, while FreeTime 60 clears it.
                ExpiredPayTips.IsNeedTips = true;

            }
            else
            {
                ExpiredPayTips.IsNeedTips = false;

            }


            // Runs after IsNeedTips is set, so the tip model recomputes from the new flag.
            ExpiredPayTips.UpdateTips();
        }
        #endregion

    }
}
