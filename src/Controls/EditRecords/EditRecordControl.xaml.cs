using PasswordManager.Data;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.EditRecords;

/// <summary>
/// Interaction logic for EditRecordControl.xaml
/// </summary>
public partial class EditRecordControl : UserControl
{
    public event EventHandler? onOkClicked;

    public EditRecordControl()
    {
        InitializeComponent();
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }

    private void okButton_Clicked(object sender, RoutedEventArgs e)
    {
        // Passes null event args. This control only reports the click and leaves any saving or
        // closing to the subscribers.
        onOkClicked?.Invoke(this, null);
    }

    private void addSection_Clicked(object sender, RoutedEventArgs e)
    {

    }
    private void sectionControl_onDeleteSection(object sender, Guid e)
    {

    }

    private void SectionControl_onNewSection(object sender, EventArgs e)
    {

    }
}
