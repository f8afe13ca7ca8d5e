/*
 * Holds one field definition in a template section: type, name, enum text, description and
 * required flag, each set through setProperty. sectionId is read from the owning dataSection and
 * is Guid.Empty while detached. setTemplate carries fieldId over as a record field's
 * templateFieldId.
 */
using PasswordManager.Services;

namespace PasswordManager.Data
{
	public class DataTemplateField : NotifyBase
	{
		public Guid fieldId { get; set; } = Guid.Empty;
		private string _fieldType = "";
		public string fieldType
		{
			get
			{
				return _fieldType;
			}
			set
			{
				setProperty(ref _fieldType, value);
			}
		}

		private string _fieldName = "";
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

		private string _fieldEnums = "";
		public string fieldEnums
		{
			get
			{
				return _fieldEnums;
			}
			set
			{
				setProperty(ref _fieldEnums, value);
			}
		}

		private string _fieldDescription = "";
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

		private bool _isRequired;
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
		public DataTemplateSection? dataSection { get; set; }
		public Guid sectionId
		{
			get
			{
				return ( dataSection != null ) ? dataSection.sectionId : Guid.Empty;
			}
		}
	}
}
