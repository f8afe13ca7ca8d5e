/*
 * Prepares the application at startup. It initializes StringHelper, makes sure the data directory
 * exists before settings are loaded, and initializes the theme manager. A class handler registered
 * for Window.LoadedEvent makes every window that loads afterwards apply the title bar theme
 * matching ThemeManager.isDarkTheme at its load time.
 */
using PasswordManager.Data;
using PasswordManager.Services;
using System.Windows;

namespace PasswordManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            StringHelper.initHelper();

            // objects creation
            FileManager.directoryCreateAtPath(PathMap.dataPath);
            DataSettings.dataSettings().loadSettings();

            EventManager.RegisterClassHandler(
                typeof(Window),
                Window.LoadedEvent,
                new RoutedEventHandler(window_Loaded));

            ThemeManager.initialize();
        }

        #region applying Themes
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is not Window window) return;

            // Apply saved title bar theme preference.
            PasswordManager.Services.WindowChromeHelper.applyTitleBarTheme(
                window,
                PasswordManager.Services.ThemeManager.isDarkTheme);
        }
        #endregion
    }
}
