/*
 * Drives the start screen, which either opens an existing vault file or creates a new one by
 * switching tabs of mainTab: index 1 is the start choice, 2 the create form and 3 the login form.
 * Loaded copies the database path and backup settings from DataSettings into the nested ViewModel,
 * which serves as DataContext and holds form state and error messages. Opening and creating both
 * open a SqliteDb connection only for checking or setting the password, then close it. Both then
 * store the password in DataCenter, attempt a session backup and raise onShowPasswordManager so
 * the host can switch views.
 */
using Material.Icons;
using Microsoft.Win32;
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Properties;
using PasswordManager.Services;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace PasswordManager.Controls
{
    public partial class WelcomeControl : UserControl
    {
        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        private static string _L(string _l)
        {
            return _l;
        }
        
        /// <summary>
        /// Raised with null event args after a vault has been opened or created and its password
        /// stored in DataCenter.dataCenter.dataPassword.
        /// </summary>
        public event EventHandler? onShowPasswordManager;

        /// <summary>
        /// Becomes the DataContext in UserControl_Loaded, not in the constructor, so bindings see
        /// it from the first load on.
        /// </summary>
        public ViewModel viewModel { get; set; } = new ViewModel();

        

        public WelcomeControl()
        {
            InitializeComponent();
        }

        // Event Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = viewModel;

            DataSettings dataSettings = DataSettings.dataSettings();
            viewModel.passwordDbPath = dataSettings.pathToDb;
            // The per-session backup flag starts from the global setting each time the control
            // loads.
            viewModel.createBackupForSession = dataSettings.backupsEnabled;
            viewModel.backupDirectory = dataSettings.backupDirectory;

            // A stored path leads to the login tab only if the file still exists. An empty or
            // missing path falls back to the start tab.
            if (!string.IsNullOrEmpty(viewModel.passwordDbPath) && File.Exists(viewModel.passwordDbPath))
            {
                // existing file in settings, shortcut login
                mainTab.SelectedIndex = 3;
                // Focus is posted through the dispatcher so it runs after the tab switch has been
                // processed, when the login box is able to take focus.
                Dispatcher.BeginInvoke(() => {
                    passwordLogin.Focus();
                });
            }
            else
            {
                mainTab.SelectedIndex = 1;
            }
        }
        

        

        private void createNewVault_Clicked(object sender, RoutedEventArgs e)
        {
            // generate new data storage path
            viewModel.generateNewDatabasePath();

            mainTab.SelectedIndex = 2;
            // Clears an error left from an earlier create attempt. validateCreateForm sets it
            // again on the next key press.
            viewModel.errorCreating = "";
            passwordFirst.Focus();
        }

        private void openVault_Clicked(object sender, RoutedEventArgs e)
        {
            openDatabaseFile();
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            openDatabaseFile();
        }

        private void openDatabaseFile()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // Only files with the .sgrd extension are offered.
            ofd.Filter = "Secrets Guard File|*.sgrd;";
            if (ofd.ShowDialog() == true)
            {
                viewModel.passwordDbPath = ofd.FileName;
                // The chosen path is saved right away, before any password check, so the next
                // start goes straight to the login tab for this file.
                DataSettings.dataSettings().pathToDb = viewModel.passwordDbPath;
                DataSettings.dataSettings().saveSettings();

                mainTab.SelectedIndex = 3;
                passwordLogin.Focus();
            }
        }

        private void newDatabasePathBrowse_Clicked(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Secrets Guard File|*.sgrd;";
            if (sfd.ShowDialog() == true)
            {
                // Only the view model path changes here. It reaches the settings once
                // createNewDatabase_Clicked has succeeded.
                viewModel.passwordDbPath = sfd.FileName;
            }
        }

        private void passwordLogin_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Passes null args; openDatabase_Clicked uses neither the sender nor the event
                // args.
                openDatabase_Clicked(this, null);
            }
        }

        private void toggleLoginPassword_Clicked(object sender, RoutedEventArgs e)
        {
            // A visible plain TextBox means the password is currently shown, so this click hides
            // it.
            bool showPassword = passwordLoginVisible.Visibility != Visibility.Visible;

            if (showPassword)
            {
                // Text is copied on every switch, so whichever box becomes visible holds the
                // current password.
                passwordLoginVisible.Text = passwordLogin.Password;
                passwordLogin.Visibility = Visibility.Hidden;
                passwordLoginVisible.Visibility = Visibility.Visible;
                showLoginPasswordIcon.Visibility = Visibility.Hidden;
                hideLoginPasswordIcon.Visibility = Visibility.Visible;
                toggleLoginPasswordButton.ToolTip = "Hide password";
                AutomationProperties.SetName(toggleLoginPasswordButton, "Hide password");
                passwordLoginVisible.Focus();
                // The caret moves to the end so typing continues after the existing characters.
                passwordLoginVisible.CaretIndex = passwordLoginVisible.Text.Length;
            }
            else
            {
                passwordLogin.Password = passwordLoginVisible.Text;
                passwordLoginVisible.Visibility = Visibility.Hidden;
                passwordLogin.Visibility = Visibility.Visible;
                showLoginPasswordIcon.Visibility = Visibility.Visible;
                hideLoginPasswordIcon.Visibility = Visibility.Hidden;
                toggleLoginPasswordButton.ToolTip = "Show password";
                AutomationProperties.SetName(toggleLoginPasswordButton, "Show password");
                passwordLogin.Focus();
            }
        }

        private void passwordLoginVisible_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While the plain box is shown, every edit is mirrored into the PasswordBox so both
            // hold the same text.
            if (passwordLoginVisible.Visibility == Visibility.Visible)
            {
                passwordLogin.Password = passwordLoginVisible.Text;
            }
        }
        private void toggleBackupDetails_Clicked(object sender, RoutedEventArgs e)
        {
            backupSessionDetails.Visibility = backupSessionDetails.Visibility == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        private void passwordFirst_KeyUp(object sender, KeyEventArgs e)
        {
            // PasswordBox.Password cannot be bound in WPF, so each key press pushes the value into
            // the view model before validating.
            viewModel.passwordFirst = passwordFirst.Password;
            viewModel.validateCreateForm();
        }

        private void passwordSecond_KeyUp(object sender, KeyEventArgs e)
        {
            viewModel.passwordSecond = passwordSecond.Password;
            viewModel.validateCreateForm();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-validates on path edits, since an empty path also blocks creation.
            viewModel.validateCreateForm();
        }

        private void cancelCreatingNewDatabase_Clicked(object sender, RoutedEventArgs e)
        {
            mainTab.SelectedIndex = 1;
        }

        private async void openDatabase_Clicked(object sender, RoutedEventArgs e)
        {
            // get which password box is shown
            string enteredPassword = passwordLoginVisible.Visibility == Visibility.Visible ? passwordLoginVisible.Text : passwordLogin.Password;
            // Order matters: a backup is attempted only after the password has been accepted, and
            // the password is stored before the host is told to switch views.
            if (await checkDatabasePasswordAsync(enteredPassword))
            {
                createBackupIfEnabled();
                DataCenter.dataCenter.dataPassword = enteredPassword;
                onShowPasswordManager?.Invoke(this, null);
            }
            else if (!string.IsNullOrEmpty(viewModel.passwordDbPath) && File.Exists(viewModel.passwordDbPath))
            {
                // The wrong-password text is set only when the file exists. For an empty or
                // missing path, checkDatabasePasswordAsync has already set a more specific
                // errorLogin.
                viewModel.errorLogin = PasswordManager.Properties.Resources.error_WrongPassword;
            }

        }

        private async void createNewDatabase_Clicked(object sender, RoutedEventArgs e)
        {
            // create file
            try
            {
                // File.Create creates or truncates the target. A path that cannot be written fails
                // here and stops before the settings change.
                var fileStream = File.Create(viewModel.passwordDbPath);
                fileStream.Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, PasswordManager.Properties.Resources.AppTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // delete data from file (incase it had data already)
            FileManager.fileDeleteAtPath(viewModel.passwordDbPath);

            // copy empty db structure
            string filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "empty");
            // Copies the bundled template from a Resources folder beside the running assembly. The
            // two-argument File.Copy throws if the destination exists, so the file created above
            // has to be removed first.
            File.Copy(filePath, viewModel.passwordDbPath);

            // save path to settings
            DataSettings.dataSettings().pathToDb = viewModel.passwordDbPath;
            // The path is saved only after the template copy has succeeded.
            DataSettings.dataSettings().saveSettings();

            // set the password
            SqliteDb.mainDb().SetConnection(viewModel.passwordDbPath);
            // The connection to the new file exists only while its password is set. It is closed
            // straight after.
            await DataCenter.dataCenter.setNewPasword("secrets_guard", viewModel.passwordFirst);
            SqliteDb.mainDb().CloseConnection();

            // activate this password, and set is as runtime password
            DataCenter.dataCenter.dataPassword = viewModel.passwordFirst;

            // The backup runs after the password has been set, so it copies a file that already
            // holds the template data.
            createBackupIfEnabled();

            // open password manager
            onShowPasswordManager?.Invoke(this, null);
        }
        // End - Event Handlers


        // check data in file
        private async Task<bool> checkDatabasePasswordAsync(string userPassword)
        {
            // An empty path yields false with a prompt message, without touching the file system.
            if (string.IsNullOrEmpty(viewModel.passwordDbPath))
            {
                viewModel.errorLogin = PasswordManager.Properties.Resources.error_TypePasswordForFile;
                return false;
            }

            if (File.Exists(viewModel.passwordDbPath))
            {
                // The connection is opened only for the check and closed again before returning.
                SqliteDb.mainDb().SetConnection(viewModel.passwordDbPath);

                bool success = await DatabaseRepos.checkDatabase(userPassword);

                SqliteDb.mainDb().CloseConnection();
                return success;
            }
            else
            {
                // The missing path replaces the {{FILE_PATH}} placeholder in the resource text.
                viewModel.errorLogin = PasswordManager.Properties.Resources.error_FileNotFound.Replace("{{FILE_PATH}}", viewModel.passwordDbPath);
                return false;
            }

        }

        private void createNew_Clicked(object sender, MouseButtonEventArgs e)
        {
            // Same steps as createNewVault_Clicked, reached by a mouse click on a text element
            // instead of a button.
            viewModel.generateNewDatabasePath();
            mainTab.SelectedIndex = 2;
            viewModel.errorCreating = "";
            passwordFirst.Focus();
        }

        private void createBackupIfEnabled()
        {
            // The session flag is passed through, so BackupManager decides whether to back up. A
            // false result shows its message as a warning, and opening continues anyway.
            if (!BackupManager.tryCreateBackupOnOpen(viewModel.passwordDbPath, viewModel.createBackupForSession, out string message))
            {
                System.Windows.MessageBox.Show(
                    "The backup could not be created.\r\n\r\n" + message,
                    PasswordManager.Properties.Resources.AppTitle,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
            }
        }

        // view model
        public class ViewModel : NotifyBase
        {
            /// <summary>
            /// Each property setter goes through setProperty from NotifyBase, which bindings rely
            /// on for updates.
            /// </summary>
            private string _passwordDbPath = "";
            public string passwordDbPath
            {
                get { return _passwordDbPath; }
                set { setProperty(ref _passwordDbPath, value); }
            }

            private bool _isReadyForCreating;
            public bool isReadyForCreating
            {
                get { return _isReadyForCreating; }
                set { setProperty(ref _isReadyForCreating, value); }
            }



            private string _errorCreating = "";
            public string errorCreating
            {
                get { return _errorCreating; }
                set { setProperty(ref _errorCreating, value); }
            }


            private string _errorLogin = "";
            public string errorLogin
            {
                get { return _errorLogin; }
                set { setProperty(ref _errorLogin, value); }
            }


            private string _passwordFirst = "";
            public string passwordFirst
            {
                get { return _passwordFirst; }
                set { setProperty(ref _passwordFirst, value); }
            }

            private string _passwordSecond = "";
            public string passwordSecond
            {
                get { return _passwordSecond; }
                set { setProperty(ref _passwordSecond, value); }
            }

            private bool _createBackupForSession;
            public bool createBackupForSession
            {
                get { return _createBackupForSession; }
                set
                {
                    setProperty(ref _createBackupForSession, value);
                    // backupSessionState is computed and has no setter, so its change is raised
                    // here together with the flag.
                    onPropertyChnaged("backupSessionState");
                }
            }

            private string _backupDirectory = "";
            public string backupDirectory
            {
                get { return _backupDirectory; }
                set
                {
                    setProperty(ref _backupDirectory, value);
                    // backupDirectoryDisplay depends on this value, so its change is raised here
                    // as well.
                    onPropertyChnaged("backupDirectoryDisplay");
                }
            }

            public string backupSessionState => createBackupForSession
                ? "Backup is enabled for this session."
                : "Backup is disabled for this session.";

            /// <summary>
            /// A blank directory shows as "not configured".
            /// </summary>
            public string backupDirectoryDisplay => !string.IsNullOrWhiteSpace(backupDirectory)
                ? backupDirectory
                : "not configured";

            public void generateNewDatabasePath()
            {
                string myDocumentsPath = FileManager.directoryMyDocuments("Secrets Guard");
                string defaultFileName = "secrets";
                string filePath = Path.Combine(myDocumentsPath, $"{defaultFileName}.sgrd");

                // WelcomeControl writes the path to settings after the new database
                // has been created successfully.
                int counter = 0;
                // Picks the first free name. If secrets.sgrd and secrets_1.sgrd exist, the loop
                // stops at secrets_2.sgrd.
                while (System.IO.File.Exists(filePath))
                {
                    counter++;
                    filePath = Path.Combine(myDocumentsPath, $"{defaultFileName}_{counter}.sgrd");
                }

                passwordDbPath = filePath;
            }

            public void validateCreateForm()
            {
                // Each failing check overwrites errorCreating, so the message shown comes from the
                // last failing check: an empty path wins, then an empty confirmation, then an
                // empty first password, then a mismatch. With the path set, first "abc" and second
                // empty, the result is error_ConfirmPassword and not ready.
                bool isValid = true;
                errorCreating = "";

                // A mismatch is reported only once the confirmation has text, so no error shows
                // while only the first box is filled.
                if (!string.IsNullOrEmpty(passwordSecond) && passwordFirst != passwordSecond)
                {
                    isValid = false;
                    errorCreating = PasswordManager.Properties.Resources.error_PasswordsNotEqual;
                }

                if (string.IsNullOrEmpty(passwordFirst))
                {
                    isValid = false;
                    errorCreating = PasswordManager.Properties.Resources.error_TypePasswordForFile;
                }

                if (string.IsNullOrEmpty(passwordSecond))
                {
                    isValid = false;
                    errorCreating = PasswordManager.Properties.Resources.error_ConfirmPassword;
                }

                if (string.IsNullOrEmpty(passwordDbPath))
                {
                    isValid = false;
                    errorCreating = PasswordManager.Properties.Resources.error_PathToDb;
                }

                // True only when the path and both passwords are non-empty and the two passwords
                // are equal.
                isReadyForCreating = isValid;
            }

        }
        // End - view model
    }
}
