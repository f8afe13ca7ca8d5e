/*
 * Lists templates for a new record. A button whose Tag holds a DataRecordTemplate raises
 * onTemplateSelected with that template, and any other sender or Tag does nothing.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using PasswordManager.Windows;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.NewRecords;

public partial class TemplatesLibraryControl : UserControl
{
	public event EventHandler<DataRecordTemplate>? onTemplateSelected;

	public TemplatesLibraryControl()
	{
		InitializeComponent();
	}

	private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
	}

	private void templateSelect_Clicked(object sender, RoutedEventArgs e)
	{
		if ((sender as Button)?.Tag is DataRecordTemplate template) {
			onTemplateSelected?.Invoke(this, template);
		}
	}
}
