using PasswordManager.Data.Repositories;
using System;
using System.Threading.Tasks;

namespace PasswordManager.Data.Managers.Field
{
    /// <summary>
    /// Creates and deletes record fields, keeping the database and the section's field list in
    /// step.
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
