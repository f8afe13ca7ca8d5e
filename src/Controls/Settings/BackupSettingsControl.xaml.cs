/*
 * Backs the backup settings pane. It loads the stored backup options into the checkbox, the
 * directory box and the count box, then writes each valid user change straight back through
 * DataSettings.saveSettings. It also lists the backup copies that already exist. A loading flag
 * stops the change handlers from saving while Loaded fills the controls. The list is an observable
 * collection, bound once in the constructor and rebuilt by refreshBackupList from BackupManager
 * when the directory changes or the user asks; clicking a row opens Explorer at that copy.
 */
using Microsoft.Win32;
using PasswordManager.Data;
using PasswordManager.Services;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PasswordManager.Controls.Settings
{
    public partial class BackupSettingsControl : UserControl
    {
        /// <summary>
        /// One row of the backup list. fullPath is what a click opens, and details is display text
        /// built ready in refreshBackupList.
        /// </summary>
        public class BackupFileItem
        {
            public string fileName { get; set; } = "";
            public string fullPath { get; set; } = "";
            public string details { get; set; } = "";
        }
        /// <summary>
        /// True only while UserControl_Loaded copies settings into the controls. The Changed and
        /// TextChanged handlers fired by those assignments return early, so they do not save the
        /// same values back.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Bound as ItemsSource once in the constructor. refreshBackupList clears and refills this
        /// same instance, so the list view follows the changes without rebinding.
        /// </summary>
        private ObservableCollection<BackupFileItem> backupFiles { get; } = new ObservableCollection<BackupFileItem>();

        public BackupSettingsControl()
        {
            InitializeComponent();
            backupFilesList.ItemsSource = backupFiles;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            isLoading = true;

            DataSettings settings = DataSettings.dataSettings();

            // A blank directory gets a default subfolder under My Documents. It is saved at once,
            // so later reads of the settings see the same path.
            if (string.IsNullOrWhiteSpace(settings.backupDirectory))
            {
                settings.backupDirectory = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    "Secrets Guard",
                    "Backups");
                settings.saveSettings();
            }

            backupsEnabled.IsChecked = settings.backupsEnabled;
            backupDirectory.Text = settings.backupDirectory;
            // The stored count is clamped to 1..999 for display, e.g. 0 shows as "1" and 1500 as
            // "999". The stored value itself is not changed here.
            backupCount.Text = Math.Clamp(settings.backupCount, 1, 999).ToString();

            // Reset before the update calls so later user edits are saved. The three calls then
            // bring the enabled state, the error hint and the list in line with what was just
            // loaded.
            isLoading = false;
            updateControlState();
            updateDirectoryValidation();
            refreshBackupList();
        }

        private void backupsEnabled_Changed(object sender, RoutedEventArgs e)
        {
            if (isLoading)
                return;

            // IsChecked is nullable and only true counts as enabled, so an indeterminate checkbox
            // saves false.
            DataSettings.dataSettings().backupsEnabled = backupsEnabled.IsChecked == true;
            DataSettings.dataSettings().saveSettings();

            updateControlState();
            updateDirectoryValidation();
        }

        private void backupDirectory_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isLoading)
                return;

            // Saved trimmed on every keystroke, and also when the browse dialog assigns Text, so a
            // picked folder is stored through this handler.
            DataSettings.dataSettings().backupDirectory = backupDirectory.Text.Trim();
            DataSettings.dataSettings().saveSettings();

            updateDirectoryValidation();
            refreshBackupList();
        }

        private void browseBackupDirectory_Clicked(object sender, RoutedEventArgs e)
        {
            OpenFolderDialog dialog = new OpenFolderDialog
            {
                Title = "Select a folder for backup copies",
                Multiselect = false
            };

            // Only an existing folder is offered as the start location. Otherwise the dialog keeps
            // its own default.
            if (Directory.Exists(backupDirectory.Text))
            {
                dialog.InitialDirectory = backupDirectory.Text;
            }

            if (dialog.ShowDialog() == true)
            {
                // Assigning Text raises backupDirectory_TextChanged, which saves the path and
                // refreshes the list.
                backupDirectory.Text = dialog.FolderName;
            }
        }

        private void refreshBackupList_Clicked(object sender, RoutedEventArgs e)
        {
            refreshBackupList();
        }


        private void backupFile_Clicked(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext is the row item from the bound collection. Clicks
            // on anything else are ignored.
            if (sender is not FrameworkElement element
                || element.DataContext is not BackupFileItem item)
            {
                return;
            }

            try
            {
                string fullPath = Path.GetFullPath(item.fullPath);
                // The file may have been deleted since the list was built. The list is rebuilt
                // before the message so the stale row disappears.
                if (!File.Exists(fullPath))
                {
                    refreshBackupList();
                    MessageBox.Show(
                        "This backup copy no longer exists.",
                        "Backup",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }

                // The path is quoted inside the /select argument so a path containing spaces stays
                // one argument.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    // Display a backup file in Windows Explorer and pre-select the
                    // chosen copy.
                    FileName = "explorer.exe",
                    UseShellExecute = true,
                    Arguments = $"/select,\"{fullPath}\""
                };

                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                // Any exception from resolving the path or starting Explorer is shown to the user
                // instead of propagating.
                MessageBox.Show(
                    "Could not open the backup folder.\n\n" + ex.Message,
                    "Backup",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void backupCount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks the input handled when the typed text contains any non-digit, so that input
            // never reaches the box; digits pass through.
            e.Handled = Regex.IsMatch(e.Text, @"[^0-9]");
        }

        private void backupCount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isLoading)
                return;

            // Only whole numbers from 1 to 999 are saved. Empty or out-of-range text, e.g. "0" or
            // "1000", leaves the stored count as it was.
            if (int.TryParse(backupCount.Text, out int count) && count >= 1 && count <= 999)
            {
                DataSettings.dataSettings().backupCount = count;
                DataSettings.dataSettings().saveSettings();
            }
        }

        private void backupCount_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // When focus leaves the box, invalid text is replaced by the stored count. Typing "0"
            // and tabbing away shows the last saved value again, e.g. "5".
            if (!int.TryParse(backupCount.Text, out int count) || count < 1 || count > 999)
            {
                backupCount.Text = Math.Clamp(DataSettings.dataSettings().backupCount, 1, 999).ToString();
            }
        }

        private void updateControlState()
        {
            backupOptions.IsEnabled = backupsEnabled.IsChecked == true;
        }

        private void updateDirectoryValidation()
        {
            // The error hint appears only when backups are on and the directory is blank. With
            // backups off, an empty directory is allowed.
            backupDirectoryError.Visibility = backupsEnabled.IsChecked == true
                && string.IsNullOrWhiteSpace(backupDirectory.Text)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void refreshBackupList()
        {
            backupFiles.Clear();

            // Reads the directory from the text box rather than from the saved setting. The
            // database path is passed too, and BackupManager decides how it is used.
            foreach (System.IO.FileInfo file in BackupManager.getBackupFiles(
                DataSettings.dataSettings().pathToDb,
                backupDirectory.Text))
            {
                backupFiles.Add(new BackupFileItem
                {
                    fileName = file.Name,
                    fullPath = file.FullName,
                    details = file.CreationTime.ToString("g")
                        + "  •  "
                        + ConvertHelper.fileSize(file.Length, 2)
                });
            }

            // The empty-list placeholder is shown only when nothing was added.
            emptyBackupList.Visibility = backupFiles.Count == 0
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
    }
}
