/*
 * Activation dialog that takes an email and a key and passes them to
 * LicenseHelper.activateLicense, closing only when activation succeeds. If either field is empty
 * or the key is rejected, it shows an error and stays open. Whenever it closes, by Later, Escape
 * or success, the license is checked again and a confirmation box appears if it is active.
 */
using PasswordManager.Properties;
using PasswordManager.Services;
using System;
using System.Windows;
using System.Windows.Input;

namespace PasswordManager.Windows
{
    public partial class RegkeyWindow : Window
    {
        private static string _L(string _l) { return _l; }

        public RegkeyWindow()
        {
            InitializeComponent();
        }

        private void later_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void purchase_Clicked(object sender, RoutedEventArgs e)
        {
            CommonActions.openUrl(Properties.Resources.OrderUrl);
        }

        private async void ok_Clicked(object sender, RoutedEventArgs e)
        {
            // Clears any previous error so a stale message is not left beside a new attempt.
            textError.Text = "";
            // The email is trimmed and lowercased and the key is trimmed and uppercased, so "
            // Key-ab " and "KEY-AB" submit the same code.
            string name = textEmail.Text.Trim().ToLower();
            string code = textKey.Text.Trim().ToUpper();

            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(code))
            {
                textError.Text = Properties.Resources.error_FillRequiredFields;
                return;
            }

            if(await LicenseHelper.activateLicense(name, code))
            {
                Close();
            }
            else
            {
                textError.Text = Properties.Resources.error_ActivationKeyWrong;
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Both handlers are reused with null arguments, which neither of them reads.
            if(e.Key == Key.Escape)
                later_Clicked(null, null);
            else if(e.Key == Key.Return)
                ok_Clicked(null, null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textEmail.Focus();
        }

        /// <summary>
        /// The async void handler does not cancel the close, so the window shuts at once and the
        /// message box appears once the license check finishes.
        /// </summary>
        private async void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(await LicenseHelper.checkLicenseAsync())
            {
                MessageBox.Show(Properties.Resources.message_ActivationComplete, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

    }
}
