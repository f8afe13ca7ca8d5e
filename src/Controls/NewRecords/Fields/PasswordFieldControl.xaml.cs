/*
 * Edits a password whose DataContext is a ValueFieldControl.ViewModel rather than a DataField.
 * controlPassword covers the text box except while the text box has focus. The generator window
 * can fill in a generated password, after which focus moves to the text box.
 */
using PasswordManager.Services;
using PasswordManager.Windows;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.NewRecords.Fields
{
	/// <summary>
	/// Interaction logic for PasswordFieldControl.xaml
	/// </summary>
	public partial class PasswordFieldControl : UserControl
	{
		public event EventHandler? onChanged;

		public PasswordFieldControl()
		{
			InitializeComponent();
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ValueFieldControl.ViewModel? newViewModel = (this.DataContext as ValueFieldControl.ViewModel);
			// The cover shows only once a field is present, and a context without a field leaves
			// its visibility unchanged.
			if (newViewModel != null && newViewModel.dataField != null) {
				controlPassword.Visibility = Visibility.Visible;
			}
		}

		private void openPasswordGenerator_Clicked(object sender, RoutedEventArgs e)
		{
			GeneratorWindow generatorWindow = new GeneratorWindow();
			generatorWindow.Owner = Application.Current.MainWindow;
			if (generatorWindow.ShowDialog() == true) {
				ValueFieldControl.ViewModel? viewModel = (this.DataContext as ValueFieldControl.ViewModel);
				// The generated password is written straight into the field's value.
				viewModel!.dataField!.fieldValue = generatorWindow.viewModel.genPassword;
				// Focusing the text box fires GotFocus, which hides the cover so the new value can
				// be seen.
				controlText.Focus();
			}
		}

		private void TextBox_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		private void controlText_GotFocus(object sender, RoutedEventArgs e)
		{
			// Hides the cover while the value is edited.
			controlPassword.Visibility = Visibility.Hidden;
		}

		private void controlText_LostFocus(object sender, RoutedEventArgs e)
		{
			// Restores the cover once focus leaves.
			controlPassword.Visibility = Visibility.Visible;
		}
	}
}
