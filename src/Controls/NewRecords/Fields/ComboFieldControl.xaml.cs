/*
 * Keeps the combo box's items in an observable list that setVariants refills, so new choices
 * appear without a new ItemsSource.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace PasswordManager.Controls.NewRecords.Fields
{
	/// <summary>
	/// Interaction logic for ComboFieldControl.xaml
	/// </summary>
	public partial class ComboFieldControl : UserControl
	{
		public event EventHandler? onChanged;
		public ObservableCollection<string> selectValues { get; set; } = new ObservableCollection<string>();

		public ComboFieldControl()
		{
			InitializeComponent();
			// Bound once here, and every later change goes through this same collection.
			comboValue.ItemsSource = selectValues;
		}

		public void setVariants(List<string> enumValues)
		{
			// Clearing first makes a repeated call replace the choices rather than add to them.
			selectValues.Clear();
			foreach (var enumValue in enumValues) {
				selectValues.Add(enumValue);
			}
		}
	}
}
