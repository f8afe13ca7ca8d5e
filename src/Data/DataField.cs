/*
 * A field of a record section: its name, value, description, type, required flag and an attached
 * DataFile. The editable values raise change notifications through setProperty from NotifyBase.
 * writeChangesAsync saves the field through FieldsRepos. sectionId is derived from the owning
 * section and is Guid.Empty while no section is set. The field type is a plain string that decides
 * whether the field carries a file.
 */
using PasswordManager.Data.Repositories;
using System.Threading.Tasks;
using System;
using PasswordManager.Services;

namespace PasswordManager.Data
{
    public class DataField : NotifyBase
    {
        public bool isRequired
        {
            get
            {
                return _isRequired;
            }
            set
            {
                setProperty(ref _isRequired, value);
            }
        }

        /// <summary>
        /// Starts as an empty DataFile rather than null, so callers can read dataFile.fileBytes
        /// without checking for a missing file.
        /// </summary>
        private DataFile _dataFile = new DataFile();
        public DataFile dataFile
        {
            get
            {
                return _dataFile;
            }
            set
            {
                setProperty(ref _dataFile, value);
            }
        }

        public string _fieldName = "";
        public string fieldName
        {
            get
            {
                return _fieldName;
            }
            set
            {
                setProperty(ref _fieldName, value);
            }
        }

        public string _fieldValue = "";
        public string fieldValue
        {
            get
            {
                return _fieldValue;
            }
            set
            {
                setProperty(ref _fieldValue, value);
            }
        }

        public async Task writeChangesAsync()
        {
            // Saves through updateItem only. Storing a field for the first time goes through other
            // calls.
            await FieldsRepos.updateItem(this);
        }

        public DataSection? dataSection { get; set; }
        public Guid sectionId
        {
            get
            {
                if (dataSection != null) { return dataSection.sectionId; }
                return Guid.Empty;
            }
        }

        // `isBinaryFile` = `fieldType == "BINARY_FILE"` — the flag that distinguishes a file/binary payload
        // from a plain text field.
        public bool isBinaryFile
        {
            get
            {
                return "BINARY_FILE" == fieldType;
            }
        }

        public string fieldDescription
        {
            get
            {
                return _fieldDescription;
            }
            set
            {
                setProperty(ref _fieldDescription, value);
            }
        }

        public Guid fieldId { get; set; } = Guid.Empty;
        public Guid templateFieldId { get; set; } = Guid.Empty;

        /// <summary>
        /// A plain auto-property: changing it raises no notification, so bindings on isBinaryFile
        /// are not refreshed either.
        /// </summary>
        public string fieldType { get; set; } = "";

        private bool _isRequired = false;
        public string _fieldDescription = "";
    }
}
