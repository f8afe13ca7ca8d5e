/*
 * Code-behind for the control listing a record's fields: the constructor loads its XAML, and the
 * DataContextChanged handler runs no code.
 */
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.RecordView
{
    /// <summary>
    /// Interaction logic for RecordViewFieldsControl.xaml
    /// </summary>
    public partial class RecordViewFieldsControl : UserControl
    {
        public RecordViewFieldsControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
