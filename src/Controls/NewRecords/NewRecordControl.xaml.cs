using PasswordManager.Data;
using PasswordManager.Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.NewRecords
{
    /// <summary>
    /// Interaction logic for NewRecordControl.xaml
    /// </summary>
    public partial class NewRecordControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewRecordControl"/> class.
        /// </summary>
        public NewRecordControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The name box takes focus on load so the user can type the name at once.
            textName.Focus();
        }

        #region [Events]

        /// <summary>
        /// Handles the DataContextChanged event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        #region [OkButton]

        /// <summary>
        /// Handles the Click event of the okButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void okButton_Clicked(object sender, RoutedEventArgs e)
        {
            // Validate and execute the new record
            if ( DataContext is NewRecordFromTemplateViewModel == false )
            {
                return;
            }

            NewRecordFromTemplateViewModel model = DataContext as NewRecordFromTemplateViewModel;

            // Validation runs on every click, before isValid is checked.
            model.validateModel();

            if(model.isValid)
            {
                // A valid model only raises onRecordCreated with null args; saving is left to the
                // handler.
                onRecordCreated?.Invoke(this, null);
                return;
            }


            // Model is not valid, show the list of fields that have to be completed
            List<string> requiredFileds = new List<string>();

            // The missing fields are found with the same rule as FieldControl, required and null
            // or empty, and listed one per line with a " - " prefix.
            foreach( DataSection section in model.dataRecord.recordSections)
            {
                foreach (DataField missingField in section.sectionFields.Where(x => x.isRequired && string.IsNullOrEmpty(x.fieldValue)))
                {
                    requiredFileds.Add(" - " + missingField.fieldName);
                }
            }

            // {{FIELDS_LIST}} is replaced by the lines joined with CRLF; if no field is missing,
            // the message lists none.
            MessageBox.Show(Properties.Resources.PleaseFillAllTheRequiredFields.Replace("{{FIELDS_LIST}}", string.Join("\r\n", requiredFileds)), Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        #endregion


        #region [BackButton]

        /// <summary>
        /// Happens when the back button has been clicked.
        /// </summary>
        public event EventHandler? onBackToLibrary;

        /// <summary>
        /// Handles the Click event of the back control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void back_Clicked(object sender, RoutedEventArgs e)
        {
            // back to the library
            onBackToLibrary?.Invoke(this, null);
        }

        /// <summary>
        /// Raised only when OK is clicked and the model is valid.
        /// </summary>
        public event EventHandler? onRecordCreated;

        #endregion

        #region [Sections]

        /// <summary>
        /// Adds an empty section. The record is written only on OK, so until then the section
        /// lives in the record's list and in the displayed one.
        /// </summary>
        private void sectionsList_onSectionCreate(object sender, EventArgs e)
        {
            if (DataContext is not NewRecordFromTemplateViewModel model)
            {
                return;
            }

            DataSection section = new DataSection()
            {
                dataRecord = model.dataRecord,
                sectionId = Guid.NewGuid(),
                sectionName = Properties.Resources.label_Section
            };
            model.dataRecord.recordSections.Add(section);
            model.currentOtherSections.Add(section);
        }

        /// <summary>
        /// Removes the section from both lists; it has no row yet.
        /// </summary>
        private void sectionsList_onSectionDelete(object sender, Guid sectionId)
        {
            if (DataContext is not NewRecordFromTemplateViewModel model)
            {
                return;
            }

            DataSection? section = model.currentOtherSections.FirstOrDefault(x => x.sectionId == sectionId);
            if (section == null)
            {
                return;
            }
            model.dataRecord.recordSections.Remove(section);
            model.currentOtherSections.Remove(section);
        }

        #endregion

        #endregion

    }
}
