/*
 * Backs the template dialog. It holds the template list and, once a template is selected, builds
 * the new record from it. Setting selectedTemplate starts a chain: the template's sections and
 * fields are read from the repositories, the template is applied to dataRecord, the record is
 * attached to dataGroup and validated, and its sections are split into the "_DEFAULT_" section and
 * the others ordered by sectionOrder. Assign dataGroup before selecting a template, because it is
 * copied into the record at that moment.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace PasswordManager.Windows.ViewModels
{
    public class NewRecordFromTemplateViewModel : Services.NotifyBase
    {
        public ObservableCollection<DataRecordTemplate> recordTemplates { get; set; } = new ObservableCollection<DataRecordTemplate>();

        private DataRecordTemplate _selectedTemplate;
        public DataRecordTemplate selectedTemplate
        {
            get { return _selectedTemplate; }
            set {
                setProperty(ref _selectedTemplate, value);
                // The task is not awaited, so the setter returns while sections are still loading.
                setCurrentSectionsAsync();
            }
        }

        public DataGroup dataGroup { get; set; }

        private DataRecord _dataRecord = new DataRecord();
        public DataRecord dataRecord
        {
            get { return _dataRecord; }
            set { setProperty(ref _dataRecord, value); }
        }

        private DataSection _currentDefaultSection = new DataSection();
        public DataSection currentDefaultSection
        {
            get { return _currentDefaultSection; }
            set { setProperty(ref _currentDefaultSection, value); }
        }

        public ObservableCollection<DataSection> currentOtherSections { get; set; } = new ObservableCollection<DataSection>();

        private async Task setCurrentSectionsAsync()
        {
            await loadTemplateAsync(selectedTemplate);

            dataRecord.setTemplate(selectedTemplate);
            // Copied at selection time; a later change to dataGroup does not reach the record
            // until a template is selected again.
            dataRecord.dataGroup = dataGroup;
            // Runs right after the template is applied, so a template with required fields starts
            // out with isValid false.
            validateModel();

            currentOtherSections.Clear();
            currentDefaultSection = dataRecord.recordSections.FirstOrDefault(x => x.sectionName == "_DEFAULT_");
            foreach(var item in dataRecord.recordSections.Where(x => x.sectionName != "_DEFAULT_").OrderBy(x => x.sectionOrder)) {
                currentOtherSections.Add(item);
            }
        }

        private bool _isValid;
        public bool isValid
        {
            get { return _isValid; }
            set { setProperty(ref _isValid, value); }
        }

        /// <summary>
        /// Sets isValid to false if any section has a required field whose value is null or empty.
        /// For example, one required empty field among ten makes the record invalid. The method is
        /// public so it can be rerun after edits.
        /// </summary>
        public void validateModel()
        {
            bool valid = true;
            foreach(var section in dataRecord.recordSections) {
                if(0 < section.sectionFields.Where(x => x.isRequired && string.IsNullOrEmpty(x.fieldValue)).Count()) {
                    valid = false;
                }
            }
            isValid = valid;
        }

        private async Task loadTemplateAsync(DataRecordTemplate recordTemplate)
        {
            // Clearing first prevents duplicate sections when the same template is selected twice.
            // The back-references set below tie each section to this template and each field to
            // its section.
            recordTemplate.templateSections.Clear();
            foreach(var section in await TemplateSectionsRepos.itemsAll(recordTemplate)) {
                recordTemplate.templateSections.Add(section);
                section.dataTemplate = recordTemplate;

                foreach(var field in await TemplateFieldsRepos.readFields(section)) {
                    section.sectionFields.Add(field);
                    field.dataSection = section;
                }
            }
        }

        public async Task loadTemplatesListAsync()
        {
            // Clearing before refilling keeps repeated calls from duplicating entries.
            recordTemplates.Clear();
            foreach(var recordTemplate in await TemplatesRepos.itemsAll()) {
                recordTemplates.Add(recordTemplate);
            }
        }
    }
}
