/*
 * Manages record templates: listing, adding, saving and deleting them. Its own DataContext is a
 * TemplatesControlViewModel. Any change of DataContext reloads templatesList through
 * loadTemplatesAsync. Adding goes through TemplatesManager and then a full reload. Saving writes
 * the selected template, then each section and its fields, one after another. Deletion has three
 * entry points: the button, the Delete key on the list and a context menu item. All three go
 * through one confirm-and-delete method, which removes the template from templatesList instead of
 * reloading it.
 */
using PasswordManager.Data;
using PasswordManager.Data.Managers.Templates;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static PasswordManager.Controls.Settings.ViewModels.TemplatesControlViewModel;

namespace PasswordManager.Controls.Settings
{
    /// <summary>
    /// Interaction logic for TemplatesControl.xaml
    /// </summary>
    public partial class TemplatesControl : UserControl
    {
        public ViewModels.TemplatesControlViewModel viewModel { get; set; } = new ViewModels.TemplatesControlViewModel();

        public TemplatesControl()
        {
            InitializeComponent();
            // Setting DataContext here means the view model is the binding source for the whole
            // control.
            this.DataContext = viewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private async void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // load templates 
            await viewModel.loadTemplatesAsync();
        }

        private async void addTemplate_Clicked(object sender, RoutedEventArgs e)
        {
            await TemplatesManager.newTemplateAsync("New template");
            // The list is reloaded after creation so the new template appears.
            await viewModel.loadTemplatesAsync();
        }

        private async void saveTemplate_Clicked(object sender, RoutedEventArgs e)
        {
            DataRecordTemplate recordTemplate = listTemplates.SelectedItem as DataRecordTemplate;
            if(recordTemplate == null)
            {
                return;
            }

            // Writes happen strictly in order and each one is awaited: first the template row,
            // then for each section the section itself followed by its fields.
            await TemplatesRepos.updateItem(recordTemplate);

            // sections and fields
            foreach(DataTemplateSection section in recordTemplate.templateSections)
            {
                await TemplateSectionsRepos.updateItem(section);

                // fields
                foreach(DataTemplateField field in section.sectionFields)
                {
                    await TemplateFieldsRepos.updateField(field);
                }
            }
        }

        private async void deleteSeclectedTemplate_Clicked(object sender, RoutedEventArgs e)
        {
            await deleteSelectedTemplateAsync(listTemplates.SelectedItem as DataRecordTemplate);
        }

        /// <summary>
        /// Shared by the button, the Delete key and the context menu handlers. A null template, for
        /// example when nothing is selected, does nothing.
        /// </summary>
        public async Task deleteSelectedTemplateAsync(DataRecordTemplate recordTemplate)
        {
            if (recordTemplate == null)
            {
                return;
            }

            // confirm
            string message = Properties.Resources.QuestionDeleteTemplate.Replace("{{TEMPLATE_NAME}}", recordTemplate.templateName);
            MessageBoxResult confirmResult = MessageBox.Show(message, Properties.Resources.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (confirmResult == MessageBoxResult.Yes)
            {
                await PasswordManager.Data.Managers.Templates.TemplatesManager.deleteTemplateAsync(recordTemplate);
                // Removes the entry locally after deleting it through TemplatesManager, with no
                // full reload.
                viewModel.templatesList.Remove(recordTemplate);
            }
        }

        private async void listTemplates_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Delete key acts here, and it applies to the current selection.
            if (e.Key == Key.Delete)
            {
                await deleteSelectedTemplateAsync(listTemplates.SelectedItem as DataRecordTemplate);
            }
        }

        private async void menuDeleteTemplate_Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
            {
                return;
            }

            // The menu item's Tag supplies the template, so the item deleted need not be the
            // selected one.
            DataRecordTemplate recordTemplate = menu.Tag as DataRecordTemplate;
            await deleteSelectedTemplateAsync(recordTemplate);
        }
    }
}
