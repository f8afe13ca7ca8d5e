/*
 * Chooses the editor for one field of a new record. When the DataContext becomes a DataField, it
 * reads the template field's comma-separated choices and shows exactly one editor: password, file,
 * combo or text. The editors bind to the ViewModel, which holds the field and an error message,
 * and change signals from the editors rerun the required-value check.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.NewRecords.Fields;

/// <summary>
/// Interaction logic for ValueFieldControl.xaml
/// </summary>
public partial class ValueFieldControl : UserControl
{
	public ViewModel viewModel { get; set; } = new ViewModel();

	public ValueFieldControl()
	{
		InitializeComponent();

		// The inner editors bind to the ViewModel, not to the DataField itself.
		mainControl.DataContext = viewModel;
	}

	private async void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		// showHideControlAsync dereferences dataField; a removed field's control gets no DataField
		// and keeps its editors as they are.
		viewModel.dataField = this.DataContext as DataField;
		if (viewModel.dataField == null) return;
		await showHideControlAsync();
	}

	async Task showHideControlAsync()
	{
		var enumValues = new List<string>();
		// Looks the template field up by the field's templateFieldId, and a null result leaves the
		// choice list empty.
		DataTemplateField? templateField = await TemplateFieldsRepos.readField(new DataTemplateSection(), viewModel.dataField!.templateFieldId);
		if (templateField != null && !string.IsNullOrEmpty(templateField.fieldEnums.Trim())) {
			// For example, " Low, High " gives "Low" and "High", while "a,,b" keeps an empty
			// middle entry.
			enumValues = templateField.fieldEnums.Split(',').Select(x => x.Trim()).ToList();
		}

		if (viewModel.dataField!.fieldType == "PASSWORD") {
			fieldPassword.Visibility = Visibility.Visible;
			fieldText.Visibility = Visibility.Hidden;
			fieldCombo.Visibility = Visibility.Hidden;
			fieldFile.Visibility = Visibility.Hidden;
		} else if (viewModel.dataField!.fieldType == "BINARY_FILE") {
			fieldFile.Visibility = Visibility.Visible;
			fieldText.Visibility = Visibility.Hidden;
			fieldCombo.Visibility = Visibility.Hidden;
			fieldPassword.Visibility = Visibility.Hidden;
		} else if (viewModel.dataField!.fieldType == "TEXT" && 0 < enumValues.Count) {
			fieldCombo.Visibility = Visibility.Visible;
			// Fills the combo box with the template's choices before it is shown.
			fieldCombo.setVariants(enumValues);
			fieldText.Visibility = Visibility.Hidden;
			fieldPassword.Visibility = Visibility.Hidden;
			fieldFile.Visibility = Visibility.Hidden;
		} else {
			fieldText.Visibility = Visibility.Visible;
			fieldPassword.Visibility = Visibility.Hidden;
			fieldCombo.Visibility = Visibility.Hidden;
			fieldFile.Visibility = Visibility.Hidden;
		}
	}

	private void field_onChanged(object sender, EventArgs e)
	{
		// The text box of a removed field clears once its field is gone.
		if (viewModel.dataField == null) return;
		viewModel.validateValue();
	}

	#region ViewModel
	public class ViewModel : NotifyBase
	{
		DataField? _dataField;
		public DataField? dataField { get => _dataField; set => this.setProperty(ref _dataField, value); }
		string _errorMessage = "";
		public string errorMessage { get => _errorMessage; set => this.setProperty(ref _errorMessage, value); }

		public void validateValue()
		{
			// Cleared first, so a value that is now present removes an earlier message.
			errorMessage = "";

			// Only a null or empty value fails, so whitespace counts as filled.
			if (dataField!.isRequired && string.IsNullOrEmpty(dataField.fieldValue)) {
				errorMessage = "Field is required";
			}
		}
	}
	#endregion
}
