using System;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.NewRecords
{
    /// <summary>
    /// Interaction logic for SectionsListControl.xaml
    /// </summary>
    public partial class SectionsListControl : UserControl
    {
        public SectionsListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the DataContextChanged event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }


        /// <summary>
        /// Handles the Clicked event of the addSection control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void addSection_Clicked(object sender, RoutedEventArgs e)
        {
            // The add button and a section's new-section request both raise onSectionCreate with
            // null args; the listener creates the section.
            onSectionCreate?.Invoke(this, null);
        }

        /// <summary>
        /// This string-argument handler takes no action; the EventArgs overload below is the one
        /// that forwards.
        /// </summary>
        private void SectionControl_onNewSection(object sender, string e)
        {
            
        }

        public event EventHandler? onSectionCreate;

        private void sectionControl_onDeleteSection(object sender, Guid sectionId)
        {
            // The section's delete request is forwarded with its id; the listener of
            // onSectionDelete removes it.
            onSectionDelete?.Invoke(this, sectionId);
        }

        public event EventHandler<Guid>? onSectionDelete;

        private void SectionControl_onNewSection(object sender, EventArgs e)
        {
            onSectionCreate?.Invoke(this, null);
        }
    }
}
