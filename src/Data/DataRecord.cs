/*
 * Represents one password record: its flags and version, its sections of fields, and a link to the
 * owning group. Setting dataGroup, itemName, recordVersion, originalId or isDeleted recomputes
 * itemPath from the group's full path. A record is filled either from a template, through
 * setTemplate with new ids, or from the database, through loadFromDbAsync. writeChangesAsync hands
 * the record to RecordsRepos.updateItem.
 */
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System.Collections.ObjectModel;
using System.Windows;

namespace PasswordManager.Data
{
	public class DataRecord : NotifyBase
	{
		public Guid itemId { get; set; } = Guid.Empty;
		public Guid parentId { get; set; } = Guid.Empty;
		/// <summary>
		/// These backing fields are public; assigning one directly skips its property setter,
		/// including the itemPath update.
		/// </summary>
		public string _itemName = "";
		public string itemHash { get; set; } = "";
		public string _itemPath = "";
		public string _recordNotes = "";
		public int _recordVersion = 0;
		public string recordType { get; set; } = "";
		public DateTime dateTime { get; set; } = DateTime.Now;
		public Guid _originalId = Guid.Empty;
		public bool _isDeleted = false;
		public bool _isArchive = false;
		public bool _isDraft = false;

		/// <summary>
		/// Null until assigned; groupId then reads Guid.Empty.
		/// </summary>
		private DataGroup _dataGroup;

		public DataGroup dataGroup
		{
			get
			{
				return _dataGroup;
			}
			set
			{
				setProperty(ref _dataGroup, value);
				updateFullPath();
			}
		}

		public Guid groupId
		{
			get
			{
				return ( dataGroup != null ) ? dataGroup.itemId : Guid.Empty;
			}
		}

		public string itemName
		{
			get
			{
				return _itemName;
			}
			set
			{
				setProperty(ref _itemName, value);
				updateFullPath();
			}
		}

		/// <summary>
		/// Holds the group's path such as "A &gt; B", without the record's own name, and is
		/// rewritten whenever updateFullPath runs with a group set.
		/// </summary>
		public string itemPath
		{
			get
			{
				return _itemPath;
			}
			set
			{
				setProperty(ref _itemPath, value);
			}
		}

		public string recordNotes
		{
			get
			{
				return _recordNotes;
			}
			set
			{
				setProperty(ref _recordNotes, value);
			}
		}

		public int recordVersion
		{
			get
			{
				return _recordVersion;
			}
			set
			{
				setProperty(ref _recordVersion, value);
				updateFullPath();
			}
		}

		/// <summary>
		/// One-based text for display: recordVersion 0 gives "1", 4 gives "5".
		/// </summary>
		public string versionNumber
		{
			get
			{
				return ( recordVersion + 1 ).ToString();
			}
		}

		public Guid originalId
		{
			get
			{
				return _originalId;
			}
			set
			{
				setProperty(ref _originalId, value);
				updateFullPath();
			}
		}
		public bool isDeleted
		{
			get
			{
				return _isDeleted;
			}
			set
			{
				setProperty(ref _isDeleted, value);
				updateFullPath();
			}
		}
		public bool isArchive
		{
			get
			{
				return _isArchive;
			}
			set
			{
				setProperty(ref _isArchive, value);
			}
		}
		public bool isDraft
		{
			get
			{
				return _isDraft;
			}
			set
			{
				setProperty(ref _isDraft, value);
			}
		}
		public ObservableCollection<DataSection> recordSections { get; set; } = new ObservableCollection<DataSection>();

		public async Task writeChangesAsync()
		{
			await RecordsRepos.updateItem(this);
		}

		/// <summary>
		/// Gives the record a new itemId, then replaces all sections with copies of the template's.
		/// Every section and field gets a fresh id and every field value starts empty.
		/// templateFieldId keeps the link to the template field, and fieldEnums is not copied.
		/// </summary>
		internal void setTemplate(DataRecordTemplate selectedTemplate)
		{
			this.itemId = Guid.NewGuid();
			this.itemName = selectedTemplate.templateName;

			this.recordSections.Clear();
			foreach ( DataTemplateSection sectionItem in selectedTemplate.templateSections )
			{
				DataSection dataSection = new DataSection()
				{
					dataRecord = this,
					sectionId = Guid.NewGuid(),
					sectionName = sectionItem.sectionName,
					sectionOrder = sectionItem.sectionOrder
				};

				recordSections.Add(dataSection);
				foreach ( DataTemplateField fieldItem in sectionItem.sectionFields )
				{
					DataField dataField = new DataField()
					{
						fieldId = Guid.NewGuid(),
						dataSection = dataSection,
						fieldName = fieldItem.fieldName,
						fieldType = fieldItem.fieldType,
						fieldDescription = fieldItem.fieldDescription,
						fieldValue = "",
						templateFieldId = fieldItem.fieldId,
						isRequired = fieldItem.isRequired
					};
					dataSection.sectionFields.Add(dataField);
				}
			}
		}

		/// <summary>
		/// Does nothing while dataGroup is null, so itemPath keeps its previous value.
		/// </summary>
		private void updateFullPath()
		{
			if ( dataGroup != null )
			{
				itemPath = dataGroup.getFullPath();
			}
		}

		/// <summary>
		/// Appends to recordSections without clearing it, so it expects a record whose sections are
		/// not loaded yet. Each section's fields are fetched one section at a time.
		/// </summary>
		internal async Task loadFromDbAsync()
		{
			var recordSections = await SectionsRepos.itemsAll(this);
			foreach ( DataSection recordSection in recordSections )
			{
				this.recordSections.Add(recordSection);
				recordSection.dataRecord = this;

				var fieldItems = await FieldsRepos.itemsBySection(recordSection);
				foreach ( DataField fieldItem in fieldItems )
				{
					recordSection.sectionFields.Add(fieldItem);
					fieldItem.dataSection = recordSection;

					try
					{
						if ( fieldItem.isBinaryFile )
						{
							// A binary-file field stores the file id as its value; an empty value or
							// id means no file is attached, and non-GUID text throws into the catch
							// below.
							Guid fileGuid = ( "" == fieldItem.fieldValue ) ? Guid.Empty : new Guid(fieldItem.fieldValue);
							if ( Guid.Empty != fileGuid )
							{
								fieldItem.dataFile = await FilesRepos.itemDescriptionById(new Guid(fieldItem.fieldValue));
							}
						}
					}
					catch ( Exception loadException )
					{
						showLoadError(loadException);
					}
				}
			}
		}

		/// <summary>
		/// Kept out of loadFromDbAsync so that loading names no window type until an error is
		/// shown.
		/// </summary>
		private static void showLoadError(Exception loadException)
		{
			MessageBox.Show(loadException.Message);
		}
	}
}
