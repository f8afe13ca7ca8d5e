/*
 * Code-behind for the record's title area: the constructor loads the XAML layout, and the
 * DataContextChanged handler runs no code.
 */
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.RecordView
{
    /// <summary>
    /// Interaction logic for RecordViewTitleControl.xaml
    /// </summary>
    public partial class RecordViewTitleControl : UserControl
    {
        public RecordViewTitleControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
