/*
 * Shows one password field with a button that switches between a masked placeholder and the real
 * value, and a context menu whose items either raise copy or large-type events for the owner or
 * run that same switch.
 */
using Material.Icons.WPF;
using PasswordManager.Data;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.Fields;

/// <summary>
/// Interaction logic for FieldPasswordControl.xaml
/// </summary>
public partial class FieldPasswordControl : UserControl
{
    public bool isHidden = true;

    public event EventHandler<DataField>? onCopy;
    public event EventHandler<DataField>? onShowInLargeType;

    public FieldPasswordControl()
    {
        InitializeComponent();
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {

    }

    private void showContextMenu_Clicked(object sender, RoutedEventArgs e)
    {
        (sender as Button)!.ContextMenu.IsOpen = true;
    }

    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
        // Menu items are told apart by their Tag text, and a tag matching none of the three does
        // nothing.
        string? tag = (sender as MenuItem)!.Tag.ToString();

        if ("COPY" == tag)
        {
            onCopy?.Invoke(this, DataContext as DataField);
        }
        else if ("SHOW_LARGE" == tag)
        {
            onShowInLargeType?.Invoke(this, DataContext as DataField);
        }
        else if ("SHOW_HIDE" == tag)
        {
            showHide_Clicked(this, null);
        }
    }

    private void showHide_Clicked(object sender, RoutedEventArgs? e)
    {
        // The flag flips first, so the branch below draws the new state: starting from true, the
        // first click reveals the value.
        isHidden = !isHidden;

        if (isHidden)
        {
            // The mask is a fixed six dots, so its length does not follow the password's length.
            textValue.Text = "●●●●●●";
            eyeOff.Visibility = Visibility.Collapsed;
            eyeOn.Visibility = Visibility.Visible;
        }
        else
        {
            textValue.Text = (DataContext as FieldControl.ViewModel)!.dataField.fieldValue;
            eyeOff.Visibility = Visibility.Visible;
            eyeOn.Visibility = Visibility.Collapsed;
        }
    }
}
