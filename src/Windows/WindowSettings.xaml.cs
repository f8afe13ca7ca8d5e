/*
 * Code-behind for the settings window, whose only behavior is closing on the close button; its
 * key-up handler is empty.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System.Windows;
using System.Windows.Input;

namespace PasswordManager.Windows
{
    public partial class WindowSettings : Window
    {
        public WindowSettings()
        {
            InitializeComponent();
        }

        private void close_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
        }
    }
}
