/*
 * Base for the app's pages: each page carries a PageType dependency property and hands it to
 * PresentPageHelper.Push whenever the page raises Loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace bramerio {
    public class BasePage : Page {
        #region Dependency Properties

        /// <summary>
        /// The default of None means that a page whose XAML never sets PageType pushes None.
        /// </summary>
        public static readonly DependencyProperty PageTypeProperty =
            DependencyProperty.Register("PageType",
                                        typeof(ApplicationPageType),
                                        typeof(BasePage),
                                        new PropertyMetadata(ApplicationPageType.None));

        #endregion
               
        #region Ctors and Dtor

        public BasePage() {
            this.Loaded += OnLoaded;
        }            

        #endregion

        #region Public Properties

        public ApplicationPageType PageType {
            get {
                return (ApplicationPageType)this.GetValue(PageTypeProperty);
            }
            set {
                this.SetValue(PageTypeProperty, value);
            }
        }

        #endregion
        #region Event handlers

        /// <summary>
        /// Loaded can fire more than once for the same page instance, so the same type may be
        /// pushed repeatedly.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e) {
            PresentPageHelper.Push(this.PageType);
        }

        #endregion
    }
}
