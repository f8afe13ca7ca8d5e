/*
 * Runs the dialog for creating a record from a template: the first tab lists templates and the
 * second fills in the record, with both bound to one shared view model. Picking a template
 * switches to tab index 1, and the back event returns to tab 0. The dialog closes with true when
 * the record is created and with false on Escape.
 */
using PasswordManager.Data;
using PasswordManager.Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace PasswordManager.Windows
{
    public partial class NewRecordFromTemplateWindow : Window
    {
        public NewRecordFromTemplateViewModel viewModel { get; set; } = new NewRecordFromTemplateViewModel();

        public NewRecordFromTemplateWindow()
        {
            InitializeComponent();

            this.DataContext = viewModel;

            // The load is not awaited, so the window can appear before the template list is
            // filled; the observable collection updates the bound list as items arrive.
            viewModel.loadTemplatesListAsync();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void TemplatesLibraryControl_onTemplateSelected(object sender, DataRecordTemplate recordTemplate)
        {
            // The view model's setter starts loading the template's sections, so this call returns
            // before the record form is fully populated.
            viewModel.selectedTemplate = recordTemplate;
            mainTab.SelectedIndex = 1;
        }

        private void NewRecordControl_onBackToLibrary(object sender, EventArgs e)
        {
            mainTab.SelectedIndex = 0;
        }

        private void NewRecordControl_onRecordCreated(object sender, EventArgs e)
        {
            DialogResult = true;
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                DialogResult = false;
        }
    }
}
