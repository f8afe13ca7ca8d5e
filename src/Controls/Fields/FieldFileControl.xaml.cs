/*
 * Opens a button's context menu on click and turns the menu item tagged SAVE_FILE into an
 * onSaveFile event carrying this control's DataField.
 */
using PasswordManager.Data;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.Fields;

public partial class FieldFileControl : UserControl
{
	public event EventHandler<DataField>? onCopy;
	public event EventHandler<DataField>? onSaveFile;
	public event EventHandler<DataField>? onShowInLargeType;

	public FieldFileControl()
	{
		InitializeComponent();
	}

	private void showContextMenu_Clicked(object sender, RoutedEventArgs e)
	{
		(sender as Button)!.ContextMenu!.IsOpen = true;
	}

	private void MenuItem_Click(object sender, RoutedEventArgs e)
	{
		// Menu items are told apart by their Tag text, and other tags raise nothing.
		string fromMenu = (sender as MenuItem)!.Tag.ToString()!;
		if ("SAVE_FILE" == fromMenu) {
			onSaveFile?.Invoke(this, (this.DataContext as DataField)!);
		}
	}
}
