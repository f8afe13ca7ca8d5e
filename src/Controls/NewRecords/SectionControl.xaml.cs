using PasswordManager.Data;
using PasswordManager.Data.Managers.Field;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PasswordManager.Controls.NewRecords
{
    /// <summary>
    /// Interaction logic for SectionControl.xaml
    /// </summary>
    public partial class SectionControl : UserControl
    {
        public SectionControl()
        {
            InitializeComponent();
        }

        #region [New Field]

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void addFieldOfType_Clicked(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag holds the field type and must be a non-empty string, since its
            // first character is read.
            string selectedType = (sender as MenuItem).Tag.ToString();

            DataSection section = DataContext as DataSection;

            if(section == null)
            {
                return;
            }
                

            // The name is the type capitalized, e.g. tag "password" gives "Password"; the field
            // gets a fresh id and no template field id.
            DataField newField = new DataField()
            {
                fieldId = Guid.NewGuid(),
                dataSection = section,
                fieldName = selectedType[0].ToString().ToUpper() + selectedType.Substring(1).ToLower(),
                fieldType = selectedType,
                fieldValue = "",
                templateFieldId = Guid.Empty,
            };

            section.sectionFields.Add(newField);
        }

        /// <summary>
        /// Occurs when [on new section].
        /// </summary>
        public event EventHandler? onNewSection;
        #endregion


        #region [DeleteSection]

        /// <summary>
        /// Handles the Click event of the deleteSection control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void deleteSection_Clicked(object sender, RoutedEventArgs e)
        {
            // Only the section id is raised; whoever handles onDeleteSection removes the section.
            onDeleteSection?.Invoke(this, (DataContext as DataSection).sectionId);
        }

        /// <summary>
        /// Occurs when [on delete section].
        /// </summary>
        public event EventHandler<Guid>? onDeleteSection;

        /// <summary>
        /// Handles the onDeleteField event of the fieldControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The id of the field to delete.</param>
        private async void fieldControl_onDeleteField(object sender, Guid e)
        {
            DataSection section = DataContext as DataSection;
            if (section == null)
            {
                return;
            }

            // An id not found in this section is ignored.
            DataField? dataField = section.sectionFields.FirstOrDefault(x => x.fieldId == e);
            if (dataField == null)
            {
                return;
            }

            // The row goes too, so a field removed while editing stays removed once saved; a new
            // form's field has no row yet.
            await FieldManager.deleteFieldAsync(dataField);
        }
        #endregion



        /// <summary>
        /// A left click on the border opens its context menu, not only a right click.
        /// </summary>
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Placed on its border, the menu takes the section as its DataContext, as on a right click.
            (sender as Border).ContextMenu.PlacementTarget = sender as Border;
            (sender as Border).ContextMenu.IsOpen = true;
        }
    }
}
