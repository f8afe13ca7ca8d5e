/*
 * Holds the settings page's list of record templates and the selected one. loadTemplatesAsync
 * rebuilds the list from the repositories, nesting each template's sections and each section's
 * fields and setting each child's parent reference. A template enters the observable list before
 * its sections load, so a bound view can show it while its children are still filling in.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System;
using System.Threading.Tasks;

namespace PasswordManager.Controls.Settings.ViewModels
{
    public class TemplatesControlViewModel : NotifyBase
    {
        /// <summary>
        /// The selected template
        /// </summary>
        private DataRecordTemplate _selectedTemplate;
        /// <summary>
        /// The selected template
        /// </summary>
        public DataRecordTemplate selectedTemplate
        {
            get
            {
                return _selectedTemplate;
            }
            set
            {
                setProperty(ref _selectedTemplate, value);
            }
        }

        /// <summary>
        /// Loads the templates async.
        /// </summary>
        internal async Task loadTemplatesAsync()
        {
            // Clearing first keeps a repeated load from appending a second copy of every template.
            templatesList.Clear();

            foreach( DataRecordTemplate datatemplate in await TemplatesRepos.itemsAll() )
            {
                templatesList.Add(datatemplate);

                // Reads run one at a time: 2 templates with 3 sections each take 1 + 2 + 6 = 9
                // awaited repository calls.
                foreach(DataTemplateSection dataTemplateSection in await TemplateSectionsRepos.itemsAll(datatemplate))
                {
                    datatemplate.templateSections.Add(dataTemplateSection);
                    // Parent links let code holding only a field reach its section and template.
                    dataTemplateSection.dataTemplate = datatemplate;

                    foreach(DataTemplateField dataField in await TemplateFieldsRepos.readFields(dataTemplateSection))
                    {
                        dataTemplateSection.sectionFields.Add(dataField);
                        dataField.dataSection = dataTemplateSection;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the templates list.
        /// </summary>
        /// <value>
        /// The templates list.
        /// </value>
        public System.Collections.ObjectModel.ObservableCollection<DataRecordTemplate> templatesList { get; set; } = new System.Collections.ObjectModel.ObservableCollection<DataRecordTemplate>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatesControlViewModel"/> class.
        /// </summary>
        public TemplatesControlViewModel()
        {

        }
    }
}
