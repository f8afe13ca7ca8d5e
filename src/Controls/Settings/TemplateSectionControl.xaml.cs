/*
 * Shows one template section, the DataTemplateSection given as DataContext. It lets the user add
 * fields of a chosen type and delete fields or the whole section. Adding and deleting fields go
 * directly to TemplatesManager. Deleting the section is only confirmed here; after that it raises
 * onDeleteSection so the owning list can delete the section and refresh.
 */
using PasswordManager.Data;
using PasswordManager.Data.Managers.Templates;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace PasswordManager.Controls.Settings
{
    /// <summary>
    /// Interaction logic for TemplateSectionControl.xaml
    /// </summary>
    public partial class TemplateSectionControl : UserControl
    {
        public event EventHandler<DataTemplateSection> onDeleteSection;

        public TemplateSectionControl()
        {
            InitializeComponent();
        }

        private void addField_Clicked(object sender, RoutedEventArgs e)
        {
            Button btnAddField = sender as Button;
            // A plain click opens the button's own context menu. Its items then lead to
            // addFieldOfType_Clicked.
            btnAddField.ContextMenu.IsOpen = true;
        }

        private async void addFieldOfType_Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            // The menu item's Tag holds the field type code, which becomes the new field's type.
            string fieldType = menu.Tag.ToString();

            // Each new field starts with the placeholder name "field name" and empty strings for
            // the other three text arguments.
            await TemplatesManager.newFieldAsync(this.DataContext as DataTemplateSection, "field name", fieldType, "", "", "");
        }

        private void deleteSection_Clicked(object sender, RoutedEventArgs e)
        {
            DataTemplateSection templateSection = DataContext as DataTemplateSection;
            if (templateSection == null)
            {
                return;
            }

            // confirm
            string message = Properties.Resources.QuestionDeleteSection.Replace("{{SECTION_NAME}}", templateSection.sectionName);
            MessageBoxResult confirmResult = MessageBox.Show(message, Properties.Resources.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (confirmResult == MessageBoxResult.Yes)
            {
                onDeleteSection?.Invoke(this, templateSection);
            }
        }

        /// <summary>
        /// Receives the id raised by a TemplateFieldControl and looks it up among this section's
        /// sectionFields. An id not found there is ignored.
        /// </summary>
        private async void TemplateFieldControl_onDeleteField(object sender, Guid fieldId)
        {
            // get the field
            DataTemplateField field = (DataContext as DataTemplateSection).sectionFields.FirstOrDefault(x => x.fieldId == fieldId);
            if (field == null)
            {
                return;
            }

            // delete the field
            await TemplatesManager.deleteFieldAsync(field);
        }
    }
}
