/*
 * Shows the About dialog with the license state, the licensee name and the running assembly
 * version, a way to deactivate the license, and a link to the product site. On load it asks
 * LicenseHelper for the license state, stores it in the shared DataCenter.dataCenter.isActivated
 * flag and fills the labels from it. Deactivation deletes the license file and runs the same
 * refresh, so the labels and the shared flag are recomputed after the file is gone.
 */
using PasswordManager.Data;
using PasswordManager.Properties;
using PasswordManager.Services;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace PasswordManager.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        private static string _L(string _l) => _l;

        public AboutWindow()
        {
            InitializeComponent();
            DataContext = DataCenter.getDC();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Escape == e.Key)
            {
                this.Close();
            }
        }

        private async void Window_Loaded(
            object sender,
            RoutedEventArgs e)
        {
            await updateUIAsync();
        }

        private async Task updateUIAsync()
        {
            // The result goes into the shared DataCenter flag rather than a local, so other code
            // reading isActivated sees the outcome of this check.
            DataCenter.dataCenter.isActivated = await LicenseHelper.checkLicenseAsync();
            if (DataCenter.dataCenter.isActivated)
            {
                buttonDeactivate.IsEnabled = true;
                userName.Text = await LicenseHelper.getLicensedToName();
                registeredTo.Text = Properties.Resources.RegisteredTo;
            }
            else
            {
                buttonDeactivate.IsEnabled = false;
                userName.Text = "";
                registeredTo.Text = Properties.Resources.UnregisteredVersion;
            }
            // The version is read from the executing assembly's name, shown in
            // major.minor.build.revision form.
            fullVersion.Text = Assembly.GetExecutingAssembly()
                .GetName().Version.ToString();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void buttonDeactivate_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show(
                Properties.Resources.Questrion_DeactivateThisCopy,
                Properties.Resources.AppTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question))
            {
                PasswordManager.Services.FileManager.fileDeleteAtPath(
                    PasswordManager.Services.PathMap.dataLicensePath);
                await updateUIAsync();
            }
        }

        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute lets the shell open the URL with its default handler; without it
            // Process.Start would try to run the URL as an executable.
            Process.Start(new ProcessStartInfo(Properties.Resources.TextUrlWebSite) { UseShellExecute = true });
        }
    }
}
