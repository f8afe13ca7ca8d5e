/*
 * Edits a single template field, the DataTemplateField given as DataContext, and mostly edits its
 * type. A combo box lists localized type names, and each name is paired with the fixed code that
 * is stored in fieldType. On a DataContext change the combo selects the entry whose code matches.
 * A new selection writes that code back to the field. Deleting does not remove anything itself:
 * once the user confirms, it raises onDeleteField with the field's id, so the owner of the field
 * collection can act on it.
 */
using PasswordManager.Data;
using PasswordManager.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using static PasswordManager.Controls.Settings.TemplateFieldControl;

namespace PasswordManager.Controls.Settings
{
    /// <summary>
    /// Interaction logic for TemplateFieldControl.xaml
    /// </summary>
    public partial class TemplateFieldControl : UserControl
    {
        /// <summary>
        /// Pairs a localized display name (typeName) with the type code stored on the field
        /// (typeValue).
        /// </summary>
        public class ComboBoxValue
        {
            public string typeName { get; set; }
            public string typeValue { get; set; }
        }

        /// <summary>
        /// Filled in the constructor. comboType gets this same list as its items, so SelectedItem
        /// can be set to one of its entries.
        /// </summary>
        public List<ComboBoxValue> fieldTypes { get; set; } = new List<ComboBoxValue>();
        /// <summary>
        /// Carries the fieldId of the field to delete, and is raised only after the user confirms.
        /// </summary>
        public event EventHandler<Guid> onDeleteField;

        public TemplateFieldControl()
        {
            InitializeComponent();

            fieldTypes.Add(new ComboBoxValue { typeName = Properties.Resources.fieldType_Text, typeValue = "TEXT"});
            fieldTypes.Add(new ComboBoxValue { typeName = Properties.Resources.fieldType_URL, typeValue = "URL" });
            fieldTypes.Add(new ComboBoxValue { typeName = Properties.Resources.fieldType_Email, typeValue = "EMAIL" });
            fieldTypes.Add(new ComboBoxValue { typeName = Properties.Resources.fieldType_Address, typeValue = "ADDRESS" });
            fieldTypes.Add(new ComboBoxValue { typeName = Properties.Resources.fieldType_Date, typeValue = "DATE" });
            fieldTypes.Add(new ComboBoxValue { typeName = Properties.Resources.fieldType_MonthYear, typeValue = "MONTH_YEAR" });
            fieldTypes.Add(new ComboBoxValue { typeName = Properties.Resources.fieldType_Password, typeValue = "PASSWORD" });
            fieldTypes.Add(new ComboBoxValue { typeName = Properties.Resources.fieldType_BinaryFile, typeValue = "BINARY_FILE"});
            fieldTypes.Add(new ComboBoxValue { typeName = Properties.Resources.fieldType_Phone, typeValue = "PHONE" });

            // ItemsSource is assigned after the nine entries are added.
            comboType.ItemsSource = fieldTypes;
        }

        private void UserControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            DataTemplateField templateField = DataContext as DataTemplateField;
            if (templateField == null)
            {
                return;
            }

            // If fieldType matches none of the nine codes, FirstOrDefault yields null and nothing
            // is selected. Setting SelectedItem also runs comboType_SelectionChanged, which writes
            // the same code back.
            comboType.SelectedItem = fieldTypes.FirstOrDefault(x => x.typeValue == templateField.fieldType);
        }

        private void comboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataTemplateField templateField = DataContext as DataTemplateField;
            if (templateField == null)
            {
                return;
            }

            ComboBoxValue boxValue = comboType.SelectedItem as ComboBoxValue;
            // When the selection is cleared, for example by an unknown type code, the field's
            // current fieldType is left as it is.
            if (boxValue == null)
            {
                return;
            }

            templateField.fieldType = boxValue.typeValue;
        }

        private void deleteField_Clicked(object sender, System.Windows.RoutedEventArgs e)
        {
            DataTemplateField field = DataContext as DataTemplateField;
            if (field == null)
            {
                return;
            }

            // The {{FIELD_NAME}} placeholder in the resource text is replaced with the field's
            // name. For a field "Login", the question names "Login".
            string message = Properties.Resources.QuestionDeleteField.Replace("{{FIELD_NAME}}", field.fieldName);
            MessageBoxResult confirmResult = MessageBox.Show(message, Properties.Resources.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (confirmResult == MessageBoxResult.Yes)
            {
                onDeleteField?.Invoke(this, field.fieldId);
            }
        }
    }
}
