/*
 * A vertical carousel that scrolls its items one slot at a time on a timer. A DispatcherTimer
 * advances SelectedIndex, whose change callback animates the Offset property from the previous
 * slot to the new one, and the Offset callback scrolls the inner ScrollViewer. Offsets are index
 * times the control's ActualHeight. The timer is paused while a step animates, created on the
 * first layout pass, dropped on unload, and stopped or started as visibility changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;

namespace bramerio
{
    public partial class TimerView : UserControl
    {
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            "ItemTemplate", typeof(DataTemplate), typeof(TimerView),
            new PropertyMetadata(null)
        );

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(TimerView),
            new PropertyMetadata(null)
        );

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset", typeof(double), typeof(TimerView),
            new PropertyMetadata(0.0, OffsetChangedCallBack)
        );

        private static void OffsetChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as TimerView;
            view.UpdateScrollViewerOffset((double)e.NewValue);
        }

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
               "SelectedIndex",
               typeof(int),
               typeof(TimerView),
               new PropertyMetadata(0, SelectedIndexChangedCallBack)
           );

        private static void SelectedIndexChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as TimerView;
            view.OnSelectedIndexChanged((int)e.NewValue);
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public int Count
        {
            get
            {
                if (ItemsSource != null)
                {
                    return ItemsSource.OfType<Object>().Count();
                }
                else
                {
                    return 0;
                }
            }
        }

        double timerMilliseconds;
        /// <summary>
        /// Read only when the timer is created, so later changes wait until the control is unloaded
        /// and loaded again.
        /// </summary>
        public double TimerMilliseconds
        {
            get { return timerMilliseconds; }
            set { timerMilliseconds = value; }
        }

        double aniamtionMilliSeconds;
        /// <summary>
        /// Read each time an animation starts, so a change applies to the next step.
        /// </summary>
        public double AniamtionMilliSeconds
        {
            get { return aniamtionMilliSeconds; }
            set { aniamtionMilliSeconds = value; }
        }

        public TimerView()
        {
            timerMilliseconds = 2000;
            aniamtionMilliSeconds = 800;

            InitializeComponent();
            // The layout handler removes itself after one run; the Loaded handler below removes
            // before adding so it is never subscribed twice.
            LayoutUpdated += Inner_LayoutUpdated;
            Unloaded += Inner_Unloaded;
            // 卸载后再次加载时重新创建定时器
            Loaded += (s, e) => { if (timer == null) { LayoutUpdated -= Inner_LayoutUpdated; LayoutUpdated += Inner_LayoutUpdated; } };
            IsVisibleChanged += Inner_IsVisibleChanged;
        }

        void Inner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Showing restarts the timer, which does nothing before the first layout pass creates
            // it or when there are no items.
            if ((bool)(e.NewValue))
            {
                StartTimer();
            }
            else
            {
                StopTimer();
            }
        }

        void Inner_Unloaded(object sender, RoutedEventArgs e)
        {
            StopTimer();
            this.timer = null;
        }

        void Inner_LayoutUpdated(object sender, EventArgs e)
        {
            LayoutUpdated -= Inner_LayoutUpdated;
            // Jumps straight to the current slot; e.g. SelectedIndex 2 with ActualHeight 30 gives
            // offset 60.
            SetOffset(SelectedIndex * ActualHeight, SelectedIndex);

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(this.TimerMilliseconds);
            timer.Tick += OnTimeTick;
            timer.Start();
        }

        private bool IsOutOfRange(int index)
        {
            return index < 0 || index >= Count;
        }

        private void OnTimeTick(object sender, EventArgs e)
        {
            if (Count == 0)
            {
                StopTimer();
                return;
            }

            // Advances from lastIndex, not SelectedIndex, because after the snap back to 0
            // SelectedIndex still holds the last index.
            var index = this.lastIndex;
            index = index + 1;
            if (index >= Count)
            {
                // Wraps to 1 because slot 0 is the resting place after the snap; with 4 items the
                // steps are 1, 2, 3, snap to 0, then 1.
                index = 1;
            }
            this.SelectedIndex = index;
        }

        void OnSelectedIndexChanged(int index)
        {
            // Out-of-range values, such as from an empty or shrunken source, are ignored and leave
            // lastIndex unchanged.
            if (IsOutOfRange(index))
            {
                return;
            }
            this.lastIndex = index;

            DoubleAnimation daY = new DoubleAnimation();
            // Always starts one slot above the target whatever the current scroll position: index
            // 3 with ActualHeight 30 animates Offset from 60 to 90.
            daY.From = (index - 1) * ActualHeight;
            daY.To = index * ActualHeight;
            daY.Duration = TimeSpan.FromMilliseconds(this.AniamtionMilliSeconds);
            daY.EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseInOut };

            Storyboard.SetTarget(daY, this);
            Storyboard.SetTargetProperty(daY, new PropertyPath(OffsetProperty));

            // Pausing here keeps a tick from starting another step mid-animation; the Completed
            // handler restarts the timer.
            StopTimer();
            Storyboard sb = new Storyboard();
            sb.Children.Add(daY);
            sb.Completed += (ss, ee) =>
            {
                // After the last item is shown, jumps without animation back to slot 0 and resets
                // lastIndex.
                if (index == Count - 1)
                {
                    SetOffset(0, 0);
                }

                sb.Children.Clear();
                sb = null;
                StartTimer();
            };
            sb.Begin();
        }

        private void SetOffset(double offset, int index)
        {
            this.lastIndex = index;
            // Scrolls directly as well as setting Offset, because the Offset callback fires only
            // on a change; at the first layout with index 0, Offset is already 0.
            UpdateScrollViewerOffset(offset);
            this.Offset = offset;
        }

        ScrollViewer scrollViewer;
        private void UpdateScrollViewerOffset(double offset)
        {
            // Looked up inside itemsControl on first use and cached; if none exists yet, the
            // scroll is skipped and the lookup retried next call.
            if (null == scrollViewer)
            {
                scrollViewer = itemsControl.FindFirstChild<ScrollViewer>();
            }
            if (null != scrollViewer)
            {
                scrollViewer.ScrollToVerticalOffset(offset);
            }
        }

        DispatcherTimer timer;
        /// <summary>
        /// Slot the view last moved to, set when a step starts and by SetOffset.
        /// </summary>
        int lastIndex;

        public void StopTimer()
        {
            if (null != timer && timer.IsEnabled)
            {
                timer.Stop();
            }
        }

        public void StartTimer()
        {
            if (this.Count == 0)
            {
                return;
            }
            if (null != timer && timer.IsEnabled == false)
            {
                timer.Start();
            }
        }

        private void itemsControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Handling the wheel event keeps the user from scrolling the list away from the timed
            // position.
            e.Handled = true;
        }
    }
}
