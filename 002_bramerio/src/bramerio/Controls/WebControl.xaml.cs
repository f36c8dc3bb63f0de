/*
 * Hosts a WPF WebBrowser that, the first time it is loaded, gives page script a bridge to its
 * parent window, navigates either to Url or, when Url is blank, to the HTML in NavigateString, and
 * hooks its navigation and key events. Later Loaded events only make the browser visible again.
 * Unloaded either hides the browser or, when UnloadedDispose is true, disposes it. Url and
 * NavigateString are read only at that first load because they have no change callbacks, so any
 * later navigation has to go through the public OnUrlChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Threading.Tasks;

namespace bramerio
{
    public partial class WebControl : UserControl
    {
        /// <summary>
        /// 是否已经加载完毕
        /// </summary>
        private bool IsLoad
        {
            // Set on the first Loaded event so that later Loaded events skip initialization and do
            // not subscribe the browser handlers a second time.
            get;
            set;
        }

        /// <summary>
        /// 是否设置dpi自动缩放
        /// </summary>
        private bool IsSetDpiScale
        {
            // Set by the first Navigated event so the DPI zoom is applied once per control, not on
            // every page.
            get;
            set;
        }

        /// <summary>
        /// 取消加载网页时是否释放webBrowser
        /// 控件隐藏时希望保留网页状态则设置为False
        /// 控件隐藏时不必要保留网页状态则设置为True
        /// </summary>
        public bool UnloadedDispose
        {
            // Read only in the Unloaded handler; once the browser has been disposed, the
            // WebBrowser field stays null for the rest of the control's life.
            get;
            set;
        }

        /// <summary>
        /// Defaults to an empty string and is registered without a change callback, so setting Url
        /// after the first load does not navigate.
        /// </summary>
        public static readonly DependencyProperty UrlProperty =
               DependencyProperty.Register("Url", typeof(string), typeof(WebControl)
                       , new PropertyMetadata(string.Empty));

        /// <summary>
        /// 网址
        /// </summary>
        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        /// <summary>
        /// Used only when Url is blank at the first load; changing it later does not navigate.
        /// </summary>
        public static readonly DependencyProperty NavigateStringProperty =
               DependencyProperty.Register("NavigateString", typeof(string), typeof(WebControl)
                       , new PropertyMetadata(string.Empty));

        /// <summary>
        /// 字符串
        /// </summary>
        public string NavigateString
        {
            get { return (string)GetValue(NavigateStringProperty); }
            set { SetValue(NavigateStringProperty, value); }
        }

        /// <summary>
        /// Checked on every Navigated event; it defaults to false, so scroll bars are hidden unless
        /// this is set to true.
        /// </summary>
        public static readonly DependencyProperty ShowScrollBarProperty =
               DependencyProperty.Register("ShowScrollBar", typeof(bool), typeof(WebControl)
                       , new PropertyMetadata(false));

        /// <summary>
        /// 是否显示滚动条
        /// </summary>
        public bool ShowScrollBar
        {
            get { return (bool)GetValue(ShowScrollBarProperty); }
            set { SetValue(ShowScrollBarProperty, value); }
        }

        public WebControl()
        {
            InitializeComponent();
            // Hooking Unloaded here means that removing the control from the visual tree either
            // hides or disposes the browser.
            Unloaded += WebView_Unloaded;
        }

        #region Unloaded

        private void WebView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disposing frees the browser and loses the page state, while hiding keeps the page so
            // that a later Loaded only has to show it again.
            if (UnloadedDispose)
            {
                Clear();
            }
            else
            {
                WebBrowser.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region 加载

        private void WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            // On a repeat load the page and the handlers from the first load are still in place,
            // so only visibility is restored.
            if (IsLoad)
            {
                WebBrowser.Visibility = Visibility.Visible;
                return;
            }

            IsLoad = true;

            // The nearest ancestor Window becomes the owner of the scripting object; when there is
            // no Window, page script gets no ObjectForScripting.
            var mainWindow = this.FindFirstParent<Window>();
            if (mainWindow != null)
            {
                var objectForScriptingHelper = new ObjectForScriptingHelper(mainWindow);
                WebBrowser.ObjectForScripting = objectForScriptingHelper;
            }

            // A non-blank Url wins, and NavigateString is ignored whenever Url holds any
            // non-whitespace text.
            if (string.IsNullOrWhiteSpace(Url))
            {
                OnNavigateStringChanged(NavigateString);
            }
            else
            {
                OnUrlChanged(Url);
            }

            // These handlers are attached after the first navigation call, and only once, because
            // IsLoad blocks this path on later loads.
            WebBrowser.Navigating += WebBrowser_Navigating;
            WebBrowser.Navigated += WebBrowser_Navigated;
            WebBrowser.LoadCompleted += WebBrowser_LoadCompleted;
            // Passing handledEventsToo as true lets the key handler run even when an inner element
            // has already marked PreviewKeyDown as handled.
            WebBrowser.AddHandler(PreviewKeyDownEvent, new RoutedEventHandler(WebBrowser_PreviewKeyDownEvent), true);
            WebBrowser.Visibility = Visibility.Visible;
        }

        #endregion

        #region PreviewKeyDownEvent

        private void WebBrowser_PreviewKeyDownEvent(object sender, RoutedEventArgs e)
        {
            var keyEventArgs = e as KeyEventArgs;
            //屏蔽F5
            if (keyEventArgs.Key == Key.F5)
            {
                // Marking F5 as handled keeps it from reaching the browser, so the page is not
                // refreshed.
                e.Handled = true;
            }
        }

        #endregion

        #region Load Completed

        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Unsubscribing inside the handler means it runs for the first completed load only.
            WebBrowser.LoadCompleted -= WebBrowser_LoadCompleted;
        }

        #endregion

        #region Navigated

        private void WebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            if (!IsSetDpiScale)
            {
                IsSetDpiScale = true;
                // 设置DPI
                WebBrowserZoomInvoker.SetDIPScale(WebBrowser);
            }

            try
            {
                // These calls run after every navigation and share one try block, so the first
                // failure is swallowed and skips the calls after it.
                WebBrowserUtils.SuppressScriptErrors(sender as WebBrowser, true);
                WebBrowserUtils.FlushMemory();

                //隐藏滚动条
                if (!ShowScrollBar)
                {
                    WebBrowserUtils.HiddenScroll(sender as WebBrowser);
                }
            }
            catch { }
        }

        #endregion

        #region Navigating

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }

        #endregion

        #region UrlChanged

        /// <summary>
        /// 加载地址
        /// </summary>
        /// <param name="url"></param>
        public void OnUrlChanged(string url)
        {
            // Null or blank input does nothing and leaves the current page in place.
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            try
            {
                // RelativeOrAbsolute lets relative strings through Uri construction; a malformed
                // string throws inside the try and is ignored, with no navigation.
                WebBrowser.Navigate(new Uri(url, UriKind.RelativeOrAbsolute));
            }
            catch { }
        }

        #endregion

        #region NavigateString

        private void OnNavigateStringChanged(string navigateString)
        {
            if (string.IsNullOrWhiteSpace(navigateString))
            {
                return;
            }

            // The task only queues the work on the dispatcher, so NavigateToString runs later on
            // the UI thread, after the Loaded handler has returned.
            Task.Factory.StartNew(delegate
            {
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        WebBrowser.NavigateToString(navigateString);
                    }
                    catch (Exception ex)
                    {

                    }
                }));
            });
        }

        #endregion

        #region 清理

        private void Clear()
        {
            // The null check lets Clear run more than once; afterwards the control has no browser.
            if (WebBrowser != null)
            {
                WebBrowser.Dispose();
                WebBrowser = null;
            }
        }

        #endregion
    }
}
