/*
 * Switches the main window's content between a welcome screen and the password manager screen by
 * replacing mainContainer.Child. Each switch builds a fresh control and gives it the shared object
 * from DataCenter.getDC() as DataContext. It also subscribes to that control's event, so the
 * control can ask for the other screen and the two handlers hand control back and forth.
 */
using PasswordManager.Controls;
using PasswordManager.Data;
using PasswordManager.Services;
using PasswordManager.Windows;
using PasswordManager.Windows.ViewModels;
using System.Data.SQLite;
using System.Windows;

namespace PasswordManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void WelcomeControl_onShowPasswords(object sender, System.EventArgs e)
        {
            PasswordManagerControl passwordControl = new PasswordManagerControl();
            passwordControl.DataContext = DataCenter.getDC();
            passwordControl.onLockScreen += passwordManager_onLockScreen;
            mainContainer.Child = passwordControl;
        }

        private void passwordManager_onLockScreen(object sender, System.EventArgs e)
        {
            WelcomeControl welcomeControl = new WelcomeControl();
            welcomeControl.DataContext = DataCenter.getDC();
            welcomeControl.onShowPasswordManager += WelcomeControl_onShowPasswords;
            mainContainer.Child = welcomeControl;
        }
    }
}
