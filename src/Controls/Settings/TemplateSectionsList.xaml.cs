/*
 * Shows the sections of the DataRecordTemplate that is given as this control's DataContext. The
 * inner gridControl binds to a separate ViewModel instead, which splits the sections into the one
 * named "_DEFAULT_" and all others ordered by sectionOrder. Each DataContext change, added section
 * or deleted section rebuilds that view model from the template through initModel. It is not
 * patched item by item.
 */
using PasswordManager.Data;
using PasswordManager.Data.Managers.Templates;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.Settings
{
    /// <summary>
    /// Interaction logic for TemplateSectionsList.xaml
    /// </summary>
    public partial class TemplateSectionsList : UserControl
    {
        /// <summary>
        /// Splits a template's sections into one default section and an ordered list of the
        /// remaining ones.
        /// </summary>
        public class ViewModel : NotifyBase
        {
            public DataTemplateSection defaultSection
            {
                get { return _defaultSection; }
                set { setProperty(ref _defaultSection, value); }
            }

            private DataTemplateSection _defaultSection = new DataTemplateSection();
            /// <summary>
            /// Only cleared and refilled, never replaced, so anything bound to this collection
            /// instance keeps seeing the updates.
            /// </summary>
            public ObservableCollection<DataTemplateSection> otherSections { get; set; } = new ObservableCollection<DataTemplateSection>();


            internal void initModel(DataRecordTemplate dataRecordTemplate)
            {
                // Cleared before the refill, so a second call does not add duplicates.
                otherSections.Clear();
                if (dataRecordTemplate != null)
                {
                    
                    // If the template has no section named "_DEFAULT_", defaultSection becomes
                    // null here, not an empty section.
                    defaultSection = dataRecordTemplate.templateSections.FirstOrDefault(x=>x.sectionName == "_DEFAULT_");
                    // For sections with sectionOrder 3, 1, 2, they are added as 1, 2, 3. Ties keep
                    // the order they had in templateSections.
                    foreach(DataTemplateSection section in dataRecordTemplate.templateSections.Where(x=>x.sectionName != "_DEFAULT_").OrderBy(x=>x.sectionOrder))
                    {
                        otherSections.Add(section);
                    }
                }
                else
                {
                    // With no template, an empty section is set so bindings still have an object.
                    defaultSection = new DataTemplateSection();
                }
            }
        }

        public ViewModel viewModel { get; set; } = new ViewModel();

        public TemplateSectionsList()
        {
            InitializeComponent();
            // Only the inner grid gets the view model. The control's own DataContext stays the
            // DataRecordTemplate that the handlers read.
            this.gridControl.DataContext = this.viewModel;            
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.viewModel.initModel(this.DataContext as DataRecordTemplate);
        }

        private async void addSection_Clicked(object sender, RoutedEventArgs e)
        {
            DataRecordTemplate recordTemplate = this.DataContext as DataRecordTemplate;
            if (recordTemplate == null)
            {
                return;
            }

            // The name "New Section" and -1 are passed as given, and then the view model is
            // rebuilt to show the result.
            await TemplatesManager.newSectionAsync(this.DataContext as DataRecordTemplate, "New Section", -1);

            this.viewModel.initModel(this.DataContext as DataRecordTemplate);
        }

        /// <summary>
        /// Deletes the section raised by a child control, then rebuilds the view model from the
        /// current template.
        /// </summary>
        private async void TemplateSectionControl_onDeleteSection(object sender, DataTemplateSection templateSection)
        {
            // delete then reload
            await TemplatesManager.deleteSectionAsync(templateSection);
            this.viewModel.initModel(this.DataContext as DataRecordTemplate);
        }
    }
}
