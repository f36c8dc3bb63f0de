/*
 * Code-behind whose two preview handlers filter typing: text rejected by
 * SecurityManager.LeaglNumber is blocked, and so is the Space key.
 */
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace bramerio {
    /// <summary>
    /// BindingPhonePage.xaml 的交互逻辑
    /// </summary>
    public partial class BindingPhonePage : BasePage {
        public BindingPhonePage() {
            InitializeComponent();
        }

        private void UsernamePreviewTextInput(object sender, TextCompositionEventArgs e) {
            e.Handled = !SecurityManager.LeaglNumber(e.Text);
        }

        /// <summary>
        /// Space is stopped here in PreviewKeyDown because it may not arrive through
        /// PreviewTextInput as text.
        /// </summary>
        private void SpacePreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Space) {
                e.Handled = true;
            }
        }
    }
}
