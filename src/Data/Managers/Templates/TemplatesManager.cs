/*
 * Manages record templates as a tree of template, sections and fields, keeping database rows and
 * in-memory lists in step. Deletion runs bottom-up: each field row first, then its section row,
 * then the template row, detaching each child from its parent's list along the way. Creation
 * inserts a row, reads it back by id and attaches the object read back to its parent.
 */
using PasswordManager.Data.Repositories;
using System.Linq;
using System.Threading.Tasks;
namespace PasswordManager.Data.Managers.Templates
{
    public class TemplatesManager
    {
        public static async Task deleteFieldAsync(DataTemplateField templateField)
        {
            await TemplateFieldsRepos.deleteField(templateField.fieldId);
            // The field is detached only after its row is deleted. The null assignment below only
            // clears the local parameter.
            templateField.dataSection.sectionFields.Remove(templateField);
            templateField.dataSection = null;
            templateField = null;
        }
        public static async Task deleteSectionAsync(DataTemplateSection templateSection)
        {
            // A copy is walked because deleteFieldAsync removes each field from sectionFields.
            foreach (var templateField in templateSection.sectionFields.ToList())
            {
                await deleteFieldAsync(templateField);
            }
            await PasswordManager.Data.Repositories.TemplateSectionsRepos.deleteItem(templateSection.sectionId);
            templateSection.dataTemplate.templateSections.Remove(templateSection);
            templateSection.dataTemplate = null;
            templateSection = null;
        }
        public static async Task deleteTemplateAsync(DataRecordTemplate recordTemplate)
        {
            foreach (var templateSection in recordTemplate.templateSections.ToList())
            {
                await deleteSectionAsync(templateSection);
            }
            // For the template itself, only the database row is removed. It is not taken out of
            // any in-memory template list here.
            await TemplatesRepos.deleteItem(recordTemplate.templateId);
        }
        public static async Task<DataTemplateField> newFieldAsync(DataTemplateSection templateSection, string fieldName, string fieldType = "TEXT", string fieldSystemName = "" , string fieldEnums = "", string fieldDescription = "")
        {
            var dataField = new DataTemplateField
            {
                fieldId = System.Guid.NewGuid(),
                fieldName = fieldName,
                fieldType = fieldType,
                fieldEnums= fieldEnums,
                fieldDescription = fieldDescription,
                dataSection = templateSection
            };
            await TemplateFieldsRepos.insertField(dataField);
            dataField = await TemplateFieldsRepos.readField(templateSection, dataField.fieldId);
            templateSection.sectionFields.Add(dataField);
            dataField.dataSection = templateSection;
            return dataField;
        }
        public static async Task<DataTemplateSection> newSectionAsync(DataRecordTemplate recordTemplate, string sectionName, int sectionOrder = -1)
        {
            // A value of -1 appends at the end with 0-based orders, so a template holding two
            // sections gives the new one order 2.
            if (sectionOrder == -1)
            {
                sectionOrder = recordTemplate.templateSections.Count;
            }
            var dataSection = new DataTemplateSection
            {
                sectionId = System.Guid.NewGuid(),
                dataTemplate = recordTemplate,
                sectionName = sectionName,
                sectionOrder = sectionOrder
            };
            await TemplateSectionsRepos.insertItem(dataSection);
            // The section read back replaces the local object before it is added to
            // templateSections.
            dataSection =  await TemplateSectionsRepos.itemById(recordTemplate, dataSection.sectionId);
            recordTemplate.templateSections.Add(dataSection);
            dataSection.dataTemplate = recordTemplate;
            return dataSection;
        }

        public static async Task<DataRecordTemplate> newTemplateAsync(string templateName )
        {
            var recordTemplate = new DataRecordTemplate
            {
                templateId = System.Guid.NewGuid(),
                templateName = templateName
            };
            await TemplatesRepos.insertItem(recordTemplate);
            recordTemplate = await  PasswordManager.Data.Repositories.TemplatesRepos.itemById(recordTemplate.templateId);
            // Every new template gets a section named _DEFAULT_, ordered by the section count of
            // the template read back.
            await newSectionAsync(recordTemplate, "_DEFAULT_", -1);
            return recordTemplate;
        }
    }
}
