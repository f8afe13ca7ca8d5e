using PasswordManager.Data.Repositories;
using System;
using System.Threading.Tasks;

namespace PasswordManager.Data.Managers.Field
{
    /// <summary>
    /// Creates and deletes record fields and deletes sections, keeping the database and the
    /// in-memory lists in step.
    /// </summary>
    public class FieldManager
    {
        public static async Task deleteFieldAsync(DataField dataField)
        {
            await FieldsRepos.deleteItem(dataField.fieldId);
            dataField.dataSection.sectionFields.Remove(dataField);
            dataField.dataSection = null;
            dataField = null;
        }
        /// <summary>
        /// Deletes the section's fields before its row, then detaches it from its record's list.
        /// </summary>
        public static async Task deleteSectionAsync(DataSection dataSection)
        {
            // Iterates over a copy because deleteFieldAsync removes each field from sectionFields.
            foreach (var dataField in dataSection.sectionFields.ToList())
            {
                await deleteFieldAsync(dataField);
            }
            await SectionsRepos.deleteItem(dataSection.sectionId);
            dataSection.dataRecord.recordSections.Remove(dataSection);
            dataSection.dataRecord = null;
        }
        public static async Task<DataField> newFieldAsync(DataSection dataSection, string fieldName, string fieldType = "TEXT", string fieldValue = "", string fieldDescription = "", bool isRequired = false, Guid? templateFieldId = null)
        {
            var dataField = new DataField
            {
                fieldId = System.Guid.NewGuid(),
                fieldName = fieldName,
                fieldType = fieldType,
                fieldValue = fieldValue,
                dataSection = dataSection,
                isRequired = isRequired,
                templateFieldId = templateFieldId ?? Guid.Empty,
                fieldDescription = fieldDescription
			};
            await FieldsRepos.insertItem(dataField);
            // Reloads the stored row and re-attaches it to the section's field list.
            dataField = await FieldsRepos.itemById(dataSection, dataField.fieldId);
            dataSection.sectionFields.Add(dataField);
            dataField.dataSection = dataSection;
            return dataField;
        }
    }
}
