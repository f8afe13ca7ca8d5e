/*
 * Raises onChanged with null event arguments on every text change, so the owner can check the
 * field again.
 */
using PasswordManager.Data;
using PasswordManager.Services;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.NewRecords.Fields
{
	/// <summary>
	/// Interaction logic for TextFieldControl.xaml
	/// </summary>
	public partial class TextFieldControl : UserControl
	{
		public event EventHandler? onChanged;

		public TextFieldControl()
		{
			InitializeComponent();
		}

		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.onChanged?.Invoke(this, null!);
		}
	}
}
