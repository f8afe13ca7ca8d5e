/*
 * Code-behind for the record version control: it loads its XAML, and its left-button-down handler
 * on the stack panel runs no code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PasswordManager.Controls.RecordView
{
    /// <summary>
    /// Interaction logic for RecordViewVersionControl.xaml
    /// </summary>
    public partial class RecordViewVersionControl : UserControl
    {
        public RecordViewVersionControl()
        {
            InitializeComponent();
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
