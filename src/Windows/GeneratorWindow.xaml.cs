/*
 * Generates random passwords from chosen character groups and a length, and keeps those choices
 * between uses as JSON at PathMap.dataGeneratorSettingsPath. The constructor loads the saved
 * settings and falls back to defaults if reading or parsing throws. It then binds the view model
 * and produces a first password. Every option setter regenerates the password, and each generation
 * writes the current settings back, so the file tracks the last options used. OK and Cancel only
 * set DialogResult, and the caller reads genPassword from viewModel.
 */
using Newtonsoft.Json;
using PasswordManager.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace PasswordManager.Windows
{
    /// <summary>
    /// Interaction logic for GeneratorWindow.xaml
    /// </summary>
    public partial class GeneratorWindow : Window
    {
        public ViewModel viewModel { get; set; } = new();

        public GeneratorWindow()
        {
            InitializeComponent();
            try
            {
                if (File.Exists(PathMap.dataGeneratorSettingsPath))
                {
                    string jsonString = File.ReadAllText(PathMap.dataGeneratorSettingsPath);
                    // Newtonsoft assigns the loaded values through the property setters, so each
                    // option it sets also regenerates a password and rewrites the settings file
                    // while loading.
                    viewModel = JsonConvert.DeserializeObject<ViewModel>(jsonString);
                }
            }
            catch (Exception) { viewModel = new(); }

            this.DataContext = viewModel;
            // Called explicitly because, when no settings file exists, no setter has run yet and
            // genPassword is still empty.
            viewModel.generatePassword();
        }

        private void cancel_Clicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ok_Clicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void regeneratePassword_Clicked(object sender, RoutedEventArgs e)
        {
            viewModel.generatePassword();
        }

        private void copyToClipboard_Clicked(object sender, RoutedEventArgs e)
        {
            Clipboard.SetDataObject(viewModel.genPassword);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
        }

        public class ViewModel : NotifyBase
        {
            /// <summary>
            /// In-place Fisher–Yates shuffle. Walking from the last index down, each item swaps
            /// with one at a random index from 0 to i inclusive, drawn from the cryptographic
            /// generator. For three items, slot 2 draws from indexes 0–2, then slot 1 draws from
            /// 0–1.
            /// </summary>
            private static void shuffle<T>(IList<T> items)
            {
                for (var i = items.Count - 1; 0 < i; i--)
                {
                    int rndIndex = System.Security.Cryptography.RandomNumberGenerator.GetInt32(i + 1);
                    (items[rndIndex], items[i]) = (items[i], items[rndIndex]);
                }
            }
            private int _genLength = 16;
            [JsonProperty(PropertyName = "length")]
            public int genLength
            {
                get => _genLength;
                set
                {
                    setProperty(ref _genLength, value);
                    generatePassword();
                }
            }

            private bool _isUppercase = true;
            [JsonProperty(PropertyName = "uppercase")]
            public bool isUppercase
            {
                get => _isUppercase;
                set
                {
                    setProperty(ref _isUppercase, value);
                    generatePassword();
                }
            }

            private bool _isLowercase = true;
            [JsonProperty(PropertyName = "lowercase")]
            public bool isLowercase
            {
                get => _isLowercase;
                set
                {
                    setProperty(ref _isLowercase, value);
                    generatePassword();
                }
            }

            private bool _isDigits = true;
            [JsonProperty(PropertyName = "digits")]
            public bool isDigits
            {
                get => _isDigits;
                set
                {
                    setProperty(ref _isDigits, value);
                    generatePassword();
                }
            }

            private bool _isBrackets = true;
            [JsonProperty(PropertyName = "brackets")]
            public bool isBrackets
            {
                get => _isBrackets;
                set
                {
                    setProperty(ref _isBrackets, value);
                    generatePassword();
                }
            }

            private bool _isSpecialChars = true;
            [JsonProperty(PropertyName = "special")]
            public bool isSpecialChars
            {
                get => _isSpecialChars;
                set
                {
                    setProperty(ref _isSpecialChars, value);
                    generatePassword();
                }
            }

            private bool _isAbiguousSymbols = true;
            [JsonProperty(PropertyName = "ambiguous")]
            public bool isAbiguousSymbols
            {
                get => _isAbiguousSymbols;
                set
                {
                    setProperty(ref _isAbiguousSymbols, value);
                    generatePassword();
                }
            }

            private string _genPassword = "";
            /// <summary>
            /// The password and its availability flag are kept out of the saved settings, so only
            /// the options are persisted.
            /// </summary>
            [JsonIgnore]
            public string genPassword
            {
                get => _genPassword;
                set => setProperty(ref _genPassword, value);
            }

            private bool _isPasswordAvailable = false;
            [JsonIgnore]
            public bool isPasswordAvailable
            {
                get => _isPasswordAvailable;
                set => setProperty(ref _isPasswordAvailable, value);
            }

            public void generatePassword()
            {
                List<string> groups = [];
                if (isUppercase) groups.Add("ABCDEFGHJKLMNPQRSTUVWXYZ");
                if (isLowercase) groups.Add("abcdefghijkmnpqrstuvwxyz");
                if (isDigits) groups.Add("123456789");
                if (isBrackets) groups.Add("(){}[]<>");
                if (isAbiguousSymbols) groups.Add("0oOIl");
                if (isSpecialChars) groups.Add("!@#$%^&*_+-=,./?;:`\"~'\\");
                // With no group selected or a length of zero or less there is nothing to draw, so
                // the password is cleared and marked unavailable, and the settings are still
                // saved.
                if (0 == groups.Count || genLength <= 0)
                {
                    genPassword = "";
                    isPasswordAvailable = false;
                    seveCurrentSettings();
                    return;
                }

                // The group order is shuffled and the first positions take one group each, so
                // every selected group appears when genLength is at least the group count. With
                // six groups and length 16, positions 0–5 cover all six and positions 6–15 each
                // pick a random group. With length 3, only three of the six groups appear.
                List<int> indexes = [];
                // first make sure that at least one char of any group is exists in password
                for (int i = 0; i < groups.Count; i++)
                {
                    indexes.Add(i);
                }
                shuffle(indexes);

                char[] newPassword = new char[genLength];
                for (int i = 0; i < newPassword.Length; i++)
                {
                    int indexOfGroup = (i < indexes.Count) ?
                        indexes[i] : System.Security.Cryptography.RandomNumberGenerator.GetInt32(groups.Count);
                    string currentGroup = groups[indexOfGroup];
                    newPassword[i] = currentGroup[System.Security.Cryptography.RandomNumberGenerator.GetInt32(currentGroup.Length)];
                }
                // The final shuffle keeps the one-per-group characters from always sitting at the
                // front of the password.
                shuffle(newPassword);
                genPassword = new string(newPassword);
                isPasswordAvailable = true;

                seveCurrentSettings();
            }

            /// <summary>
            /// Serializes the JsonProperty options and writes them, swallowing any failure, so a
            /// problem with the settings file does not stop generation.
            /// </summary>
            private void seveCurrentSettings()
            {
                try
                {
                    string jsonString = JsonConvert.SerializeObject(this);
                    File.WriteAllText(PathMap.dataGeneratorSettingsPath, jsonString);
                }
                catch (Exception) { }
            }
        }
    }
}
