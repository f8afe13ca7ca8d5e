/*
 * Lets the user replace the master password, with a form of two password boxes, a button and a
 * progress indicator. The click handler checks the input in four steps, asks for confirmation,
 * then awaits DataCenter.dataCenter.changeMasterPasswordAsync with the current and the new
 * password. While that call runs, _isChangingPassword and setChangingState together block a second
 * run: the flag makes repeat clicks return early, and the controls are disabled until the finally
 * block restores them.
 */
using PasswordManager.Data;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.Settings
{
    /// <summary>
    /// Interactions logic for ChangePasswordControl.xaml 
    /// </summary>
    public partial class ChangePasswordControl: UserControl
    {
        /// <summary>
        /// Set just before the awaited change and cleared in the finally block, so a click that
        /// arrives during the await returns at once.
        /// </summary>
        private bool _isChangingPassword = false;

        public ChangePasswordControl()
        {
            InitializeComponent();
        }


        private async void changePassword_Clicked(object sender, RoutedEventArgs e)
        {
            if (_isChangingPassword)
            {
                return;
            }

            // Checks run in order: first box empty, second box empty, boxes differ, new password
            // equals the current one. The first failing check shows its warning and stops, so only
            // one message ever appears.
            if (string.IsNullOrEmpty(passwordFirst.Password))
            {
                MessageBox.Show(Properties.Resources.MessageEnterNewPassword, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (string.IsNullOrEmpty(passwordSecond.Password))
            {
                MessageBox.Show(Properties.Resources.MessageEnterNewPassword, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (passwordFirst.Password != passwordSecond.Password)
            {
                MessageBox.Show(Properties.Resources.MessagePasswordsNotEqual, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (passwordFirst.Password == DataCenter.dataCenter.dataPassword)
            {
                MessageBox.Show(Properties.Resources.MessageNewPasswordIsOldPassword, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            MessageBoxResult confirmResult = MessageBox.Show(Properties.Resources.QuestionChangePassword, Properties.Resources.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (confirmResult == MessageBoxResult.Yes)
            {
                // The current password is read before the await, so the old value passed in stays
                // fixed even if dataPassword changes during the call.
                string oldPassword = DataCenter.dataCenter.dataPassword;
                string newPassword = passwordFirst.Password;

                _isChangingPassword = true;
                setChangingState(true);

                try
                {
                    await DataCenter.dataCenter.changeMasterPasswordAsync(oldPassword, newPassword);

                    // The boxes are cleared only on success. On failure the typed password stays,
                    // so the user can retry.
                    passwordFirst.Clear();
                    passwordSecond.Clear();

                    MessageBox.Show(Properties.Resources.MessageChangePasswordComplete, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    // Any exception from the change is shown by its message text and is not
                    // rethrown.
                    MessageBox.Show(ex.Message, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    setChangingState(false);
                    _isChangingPassword = false;
                }
            }
        }

        /// <summary>
        /// Disables both boxes and the button and shows the progress element while true; false
        /// reverses all four.
        /// </summary>
        private void setChangingState(bool isChanging)
        {
            passwordFirst.IsEnabled = !isChanging;
            passwordSecond.IsEnabled = !isChanging;
            changePasswordButton.IsEnabled = !isChanging;
            changePasswordProgress.Visibility = isChanging ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
