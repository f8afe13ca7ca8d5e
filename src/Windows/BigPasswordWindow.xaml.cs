/*
 * Shows a string one character per row, each with its 1-based position, so a long password can be
 * read character by character. The text arrives as the window's DataContext, each change rebuilds
 * the rows, and Escape or the close button shuts the window.
 */
using PasswordManager.Services;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace PasswordManager.Windows
{
    /// <summary>
    /// Interaction logic for BigPasswordWindow.xaml
    /// </summary>
    public partial class BigPasswordWindow : Window
    {
        public ObservableCollection<DataCharIndex> textParts { get; set; } = new();

        public BigPasswordWindow()
        {
            InitializeComponent();
            listParts.ItemsSource = textParts;
        }

        private void Window_DataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The collection is cleared and refilled rather than replaced because listParts was
            // bound to this instance in the constructor. For "ab1" the rows are (a,1), (b,2),
            // (1,3).
            textParts.Clear();

            string text = e.NewValue.ToString()!;
            for (int i = 0; i < text.Length; i++)
            {
                textParts.Add(new DataCharIndex()
                {
                    charValue = text[i].ToString(),
                    indexValue = i + 1
                });
            }
        }

        private void closeClicked(object sender, RoutedEventArgs? e)
        {
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                closeClicked(this, null);
            }
        }


        public class DataCharIndex
        {
            public string charValue { get; set; } = "";
            public int indexValue { get; set; }
        }
    }
}
