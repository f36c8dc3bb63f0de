/*
 * Code-behind that blocks typed text failing SecurityManager.LeaglNumber, and the Space key, but
 * only while tbUsername has keyboard focus.
 */
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Input;

namespace bramerio {
    /// <summary>
    /// ForgetPasswordPage.xaml 的交互逻辑
    /// </summary>
    public partial class ForgetPasswordPage : BasePage {
        public ForgetPasswordPage() {
            InitializeComponent();
        }

        private void UsernamePreviewTextInput(object sender, TextCompositionEventArgs e) {
            // The focus check lets these handlers sit on a shared element while other fields still
            // accept any text and spaces.
            if (tbUsername.IsKeyboardFocused) {
                e.Handled = !SecurityManager.LeaglNumber(e.Text);
            }
        }

        private void SpacePreviewKeyDown(object sender, KeyEventArgs e) {
            if (tbUsername.IsKeyboardFocused && e.Key == Key.Space) {
                e.Handled = true;
            }
        }
    }
}
