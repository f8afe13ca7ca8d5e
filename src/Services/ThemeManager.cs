/*
 * Keeps the app's light, dark or follow-the-system colour choice. initialize applies the saved
 * choice without saving it again and hooks system preference changes once. applyTheme swaps the
 * colour resource dictionary, stores the choice, recolours each open window's title bar and raises
 * onThemeChanged. File and registry errors are swallowed, falling back to System or to light
 * colours.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace PasswordManager.Services
{
    public static class ThemeManager
    {
        static bool isSubscribedToSystemChanges = false;

        public static AppTheme currentTheme { get; private set; } = AppTheme.System;
        public static event Action<AppTheme> onThemeChanged;

        /// <summary>
        /// With System selected, this reads the registry on each access.
        /// </summary>
        public static bool isDarkTheme => resolveIsDark(currentTheme);

        static string settingsFilePath => Path.Combine(PathMap.dataAppData, "theme.settings");

        public static void initialize()
        {
            applyTheme(loadTheme(), save: false);
            subscribeToSystemThemeChanges();
        }

        public static void toggleTheme()
        {
            // Cycles Light to Dark, Dark to System, and System back to Light.
            var next = currentTheme switch
            {
                AppTheme.Light => AppTheme.Dark,
                AppTheme.Dark  => AppTheme.System,
                _              => AppTheme.Light
            };
            applyTheme(next);
        }

        public static void applyTheme(AppTheme theme, bool save = true)
        {
            currentTheme = theme;

            var isDark = resolveIsDark(theme);
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            var resourceFile = isDark ? "Colors.Dark.xaml" : "Colors.Light.xaml";
            var newColors = new ResourceDictionary
            {
                Source = new Uri($"Themes/{resourceFile}", UriKind.Relative)
            };

            // Replaces, in place, the first merged dictionary whose source mentions Colors., or
            // inserts the new one at index 0 when there is none.
            var existing = mergedDictionaries.FirstOrDefault(d =>
                d.Source != null && d.Source.OriginalString.Contains("Colors."));
            if (existing != null)
                mergedDictionaries[mergedDictionaries.IndexOf(existing)] = newColors;
            else
                mergedDictionaries.Insert(0, newColors);

            if (save)
                saveTheme(theme);

            foreach (Window window in Application.Current.Windows)
                WindowChromeHelper.applyTitleBarTheme(window, isDark);

            onThemeChanged?.Invoke(theme);
        }

        static bool resolveIsDark(AppTheme theme) => theme switch
        {
            AppTheme.System => isSystemThemeDark(),
            AppTheme.Dark   => true,
            _               => false
        };

        /// <summary>
        /// An AppsUseLightTheme value of 0 means dark. A missing key, a non-integer value or a
        /// registry error counts as light.
        /// </summary>
        static bool isSystemThemeDark()
        {
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
                var value = key?.GetValue("AppsUseLightTheme");
                if (value is int lightTheme)
                    return lightTheme == 0;
            }
            catch { }
            return false;
        }

        static void subscribeToSystemThemeChanges()
        {
            // Guard so that repeated initialize calls attach only one handler.
            if (isSubscribedToSystemChanges) return;
            isSubscribedToSystemChanges = true;

            SystemEvents.UserPreferenceChanged += (sender, e) =>
            {
                if (e.Category != UserPreferenceCategory.General) return;
                if (currentTheme != AppTheme.System) return;

                // Reacts only while following the system. It re-applies the theme through the
                // dispatcher because the event can arrive off the UI thread. save is false because
                // the stored choice stays System.
                Application.Current?.Dispatcher.Invoke(() => applyTheme(AppTheme.System, save: false));
            };
        }

        static void saveTheme(AppTheme theme)
        {
            try
            {
                FileManager.directoryCreateAtPath(PathMap.dataAppData);
                File.WriteAllText(settingsFilePath, theme.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Reads the enum name written by saveTheme; a missing, unreadable or unparsable file
        /// yields System.
        /// </summary>
        static AppTheme loadTheme()
        {
            try
            {
                if (File.Exists(settingsFilePath) &&
                    Enum.TryParse(File.ReadAllText(settingsFilePath).Trim(), out AppTheme theme))
                    return theme;
            }
            catch { }
            return AppTheme.System;
        }
    }
}
