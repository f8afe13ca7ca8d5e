using System.Diagnostics;

namespace PasswordManager.Services
{
    public static class CommonActions
    {
        /// <summary>
        /// Opens the address in the default browser.
        /// </summary>
        public static void openUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
