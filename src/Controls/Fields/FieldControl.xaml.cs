/*
 * Shows one stored field read-only and acts on it. When the DataContext becomes a DataField, the
 * nested ViewModel picks a control type and display text, with passwords shown as asterisks. A
 * click on a file field loads the file by id and saves it through a save dialog. A click on any
 * other field copies its real value to the clipboard and shows the copied marker for one second.
 * The copy, large-type and save-file signal handlers reuse these same paths, and all of them read
 * the field from viewModel rather than from their event arguments.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using PasswordManager.Windows;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace PasswordManager.Controls.Fields;

/// <summary>
/// Interaction logic for FieldControl.xaml
/// </summary>
public partial class FieldControl : UserControl
{
	/// <summary>
	/// Created once per control and given to the border as its DataContext, so bindings inside the
	/// border see the ViewModel while the control itself keeps the DataField.
	/// </summary>
	public ViewModel viewModel { get; set; } = new ViewModel();

	public FieldControl()
	{
		InitializeComponent();

		controlBorder.DataContext = viewModel;
	}

	private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		// A list that drops this item's container hands it a placeholder DataContext that is no
		// DataField; that change is skipped.
		if (this.DataContext is DataField dataField) viewModel.setData(dataField);
	}

	private void UserControl_MouseEnter(object sender, MouseEventArgs e)
	{
		// FindResource searches up the element tree and throws if the key is found nowhere.
		controlBorder.Background = (Brush)controlBorder.FindResource("Brush.Hover.Background");
	}

	private void UserControl_MouseLeave(object sender, MouseEventArgs e)
	{
		controlBorder.Background = Brushes.Transparent;
	}

	private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
	{
		// File fields save instead of copying, so a click never puts the file id on the clipboard.
		if (viewModel.dataField.isBinaryFile) {
			// The save handler ignores its arguments, so null is passed.
			fieldFileControl_onSaveFile(this, null!);
		} else {
			// Copies the real fieldValue, not the masked displayText.
			Clipboard.SetDataObject(viewModel.dataField.fieldValue);
			borderCopied.Visibility = Visibility.Visible;

			// Each click starts its own timer, which stops after its first tick, so quick repeated
			// clicks each hide the marker one second after they happened.
			var dispatcherTimer = new DispatcherTimer();
			dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
			dispatcherTimer.Tick += dispatcherTimer_Tick;
			dispatcherTimer.Start();
		}
	}

	void dispatcherTimer_Tick(object? sender, EventArgs e)
	{
		(sender as DispatcherTimer)?.Stop();
		borderCopied.Visibility = Visibility.Hidden;
	}

	private void onCopySignal(object sender, DataField e)
	{
		// The mouse handler does not read its arguments, so null is passed.
		UserControl_MouseDown(this, null!);
	}

	private void onShowInLargeTypeSignal(object sender, DataField e)
	{
		BigPasswordWindow passwordWindow = new BigPasswordWindow();
		passwordWindow.Owner = Application.Current.MainWindow;
		// The window gets the plain value, so a password appears unmasked.
		passwordWindow.DataContext = viewModel.dataField.fieldValue;
		passwordWindow.ShowDialog();
	}

	private async void fieldFileControl_onSaveFile(object sender, DataField e)
	{
		DataField df = viewModel.dataField;
		// Nothing happens unless the field records a nonzero size and a non-empty file id.
		if (0 < df.dataFile.fileSize && Guid.Empty != df.dataFile.fileId) {
			DataFile? dataFile = await FilesRepos.itemById(df.dataFile.fileId);
			if (dataFile is not null) {
				Microsoft.Win32.SaveFileDialog saveFileDialog = new();
				saveFileDialog.FileName = dataFile.fileName;
				// The extension comes from the stored name, so "report.pdf" gives ".pdf".
				saveFileDialog.DefaultExt = Path.GetExtension(dataFile.fileName);
				if (saveFileDialog.ShowDialog() == true) {
					// WriteAllBytes replaces any file already at the chosen path.
					File.WriteAllBytes(saveFileDialog.FileName, dataFile.fileBytes);
				}
			}
		}
	}

	public class ViewModel : NotifyBase
	{
		DataField _dataField;
		public DataField dataField { get => _dataField; set => this.setProperty(ref _dataField, value); }
		string _controlType = "TEXT";
		public string controlType { get => _controlType; set => this.setProperty(ref _controlType, value); }
		string _displayText = "TEXT";
		public string displayText { get => _displayText; set => this.setProperty(ref _displayText, value); }

		public void setData(DataField newData)
		{
			this.dataField = newData;

			// For example, the value "abc" gives displayText "***", one asterisk per character.
			if (newData.fieldType == "PASSWORD") {
				this.controlType = "PASSWORD";
				this.displayText = "";
				for (int i = 0; i < newData.fieldValue.Length; i++) {
					this.displayText += "*";
				}
			} else if (newData.fieldType == "BINARY_FILE") {
				this.controlType = "BINARY_FILE";
				this.displayText = "NOT READY YET";
			} else {
				this.controlType = "TEXT";
				this.displayText = newData.fieldValue;
			}
			Console.WriteLine($"controlType: {this.controlType}");
		}
	}
}
