/*
 * Trial notice dialog whose result tells the caller what the user chose: true means enter a code,
 * and false means Cancel or Escape. Purchase opens the order link and leaves the dialog open.
 */
using PasswordManager.Properties;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace PasswordManager.Windows
{
    public partial class TrialWindow : Window
    {
        public TrialWindow()
        {
            InitializeComponent();
        }

        private void purchaseClicked(object sender, RoutedEventArgs e)
        {
            // UseShellExecute makes the system open the URL in its default handler instead of
            // treating it as an executable.
            Process.Start(new ProcessStartInfo(Properties.Resources.OrderUrl) { UseShellExecute = true });
        }

        private void enterCodeClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void cancelClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
                DialogResult = false;
        }
    }
}
