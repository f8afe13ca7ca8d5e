/*
 * Shows a text field with a button that opens its context menu; menu items, told apart by their
 * Tag text, raise copy or large-type events carrying the field for the owner to handle.
 */
using PasswordManager.Data;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.Fields;

/// <summary>
/// Interaction logic for FieldTextControl.xaml
/// </summary>
public partial class FieldTextControl : UserControl
{
    public event EventHandler<DataField>? onCopy;
    public event EventHandler<DataField>? onShowInLargeType;

    public FieldTextControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Opens the button's own ContextMenu on a plain click rather than needing a right-click.
    /// </summary>
    private void showContextMenu_Clicked(object sender, RoutedEventArgs e)
    {
        (sender as Button)!.ContextMenu.IsOpen = true;
    }

    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
        string? tag = (sender as MenuItem)!.Tag.ToString();

        if ("COPY" == tag)
        {
            onCopy?.Invoke(this, DataContext as DataField);
        }
        else if ("SHOW_LARGE" == tag)
        {
            onShowInLargeType?.Invoke(this, DataContext as DataField);
        }
    }
}
