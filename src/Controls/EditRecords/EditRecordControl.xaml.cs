using PasswordManager.Data;
using PasswordManager.Data.Managers.Field;
using PasswordManager.Data.Managers.Records;
using PasswordManager.Windows.ViewModels;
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
        // Nothing to do here: the view binds to EditRecordViewModel, whose record and section
        // lists initViewModel fills after the window has set it.
    }

    private void okButton_Clicked(object sender, RoutedEventArgs e)
    {
        // Passes null event args. This control only reports the click and leaves any saving or
        // closing to the subscribers.
        onOkClicked?.Invoke(this, null);
    }

    private async void addSection_Clicked(object sender, RoutedEventArgs e)
    {
        if (DataContext is not EditRecordViewModel model)
        {
            return;
        }

        // The version being edited already has its row, so the section is written at once, as
        // makeRecordVersionAsync wrote the copied ones; saving updates it.
        model.currentOtherSections.Add(await RecordsManager.newSectionAsync(model.dataRecord, Properties.Resources.label_Section));
    }
    private async void sectionControl_onDeleteSection(object sender, Guid e)
    {
        if (DataContext is not EditRecordViewModel model)
        {
            return;
        }

        DataSection? section = model.currentOtherSections.FirstOrDefault(x => x.sectionId == e);
        if (section == null)
        {
            return;
        }

        // Its rows go too, so a section removed while editing stays removed once saved.
        await FieldManager.deleteSectionAsync(section);
        model.currentOtherSections.Remove(section);
    }

    private void SectionControl_onNewSection(object sender, EventArgs e)
    {
        addSection_Clicked(sender, null);
    }
}
