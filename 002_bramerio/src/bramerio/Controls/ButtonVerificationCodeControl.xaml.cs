/*
 * Implements a send-verification-code button with a 30-second cooldown driven by the IsBusy
 * dependency property. A click sets IsBusy and raises VerificationEvent; the change callback
 * starts a one-second System.Timers.Timer whose ticks, marshalled to the UI thread, count the
 * label down until LastTime reaches 0 and IsBusy is cleared, which stops the timer and restores
 * the label. Unloading clears IsBusy and detaches the tick handler, and loading attaches it again.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace bramerio
{
    /// <summary>
    /// ButtonVerificationCodeControl.xaml 的交互逻辑
    /// </summary>
    public partial class ButtonVerificationCodeControl : UserControl
    {
        /// <summary>
        /// Text is the label shown on the button; every countdown step and StopTimer overwrite it.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text),
            typeof(string),
            typeof(ButtonVerificationCodeControl),
            new PropertyMetadata("按钮"));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// The coerce callback returns the value unchanged; because the countdown reacts to IsBusy
        /// itself, setting it from a binding starts or stops the cooldown just as a click does.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy),
            typeof(bool),
            typeof(ButtonVerificationCodeControl),
            new PropertyMetadata(false, new PropertyChangedCallback(OnIsBusyPropertyChanged), new CoerceValueCallback(OnIsBusyPropertyUpdated)));

        private static object OnIsBusyPropertyUpdated(DependencyObject d, object baseValue)
        {
            return baseValue;
        }

        private static void OnIsBusyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ButtonVerificationCodeControl control)) return;

            // WPF calls this only when the value actually changes, so setting true while already
            // busy does not restart the countdown.
            if ((bool)e.NewValue)
            {
                control.StartTimer();
            }
            else
            {
                control.StopTimer();
            }
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public event EventHandler VerificationEvent;

        public ButtonVerificationCodeControl()
        {
            InitializeComponent();

            mTimer.Elapsed += new ElapsedEventHandler(TimerCallBack);
            // AutoReset keeps Elapsed firing every 1000 ms until Stop is called.
            mTimer.AutoReset = true;

            this.Unloaded += ButtonVerificationCodeControl_Unloaded;
            // 再次加载时恢复卸载时移除的倒计时
            this.Loaded += (s, e) => { mTimer.Elapsed -= TimerCallBack; mTimer.Elapsed += TimerCallBack; };
        }

        void ButtonVerificationCodeControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // 修复取消登录，但验证码倒计时开始
            IsBusy = false;
            // The IsBusy = false above has already stopped the timer if it was running.
            mTimer.Elapsed -= new ElapsedEventHandler(TimerCallBack);
        }

        
        private static readonly int MaxTime = 30;

        #region Timer run whit UI Dispatcher

        int lastTime = 30;
        private int LastTime
        {
            get { return lastTime; }
            set { lastTime = value; }
        }

        private Timer mTimer = new Timer(1000.0);

        /// <summary>
        /// Trace: the label shows 30 at once and LastTime becomes 29; ticks 1 to 29 show 29 down to
        /// 1, and tick 30 finds 0 and clears IsBusy, so the button resets about 30 seconds after
        /// the click.
        /// </summary>
        private void StartTimer()
        {
            this.LastTime = MaxTime;
            this.Text = $"请等待{this.LastTime}秒";
            this.LastTime -= 1;
            mTimer.Start();
        }

        private void StopTimer()
        {
            mTimer.Stop();
            this.Text = "发送验证码";
            this.LastTime = 0;
        }

        private void TimerCallBack(object source, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, while Text and IsBusy are dependency
            // properties that must be set on the control's UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.LastTime == 0)
                {
                    this.IsBusy = false;
                }
                else
                {
                    this.Text = $"请等待{this.LastTime}秒";
                    this.LastTime -= 1;
                }
            }));
        }

        #endregion

        private void ButtonVerificationCode_Click(object sender, RoutedEventArgs e)
        {
            // Clicks during the cooldown are ignored, so the event is raised once per cooldown.
            if (IsBusy) return;

            // The countdown starts before the handlers run; a handler can set IsBusy back to false
            // to cancel it.
            IsBusy = true;

            // The original click sender and event args are passed on unchanged.
            this.VerificationEvent?.Invoke(sender, e);
        }
    }
}
