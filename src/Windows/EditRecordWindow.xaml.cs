/*
 * Hosts the record editor as a modal dialog whose DataContext is its own EditRecordViewModel, so
 * the caller reads the edited values from viewModel afterwards. The OK event sets DialogResult to
 * true and Escape sets it to false, and either value ends ShowDialog.
 */
using PasswordManager.Services;
using PasswordManager.Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace PasswordManager.Windows
{
    /// <summary>
    /// Interaction logic for EditRecordWindow.xaml
    /// </summary>
    public partial class EditRecordWindow : Window
    {
        public EditRecordViewModel viewModel { get; set; } = new();

        public EditRecordWindow()
        {
            this.InitializeComponent();
            DataContext = viewModel;
        }

        private void EditRecordControl_onOkClicked(
            object sender,
            EventArgs e)
        {
            this.DialogResult = true;
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
        }
    }
}
