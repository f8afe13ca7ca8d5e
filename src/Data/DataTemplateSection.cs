/*
 * Holds one section of a record template: a name, an order, its field definitions, and a
 * back-reference to the owning template. templateId is read through that reference and is
 * Guid.Empty while the section is detached.
 */
using PasswordManager.Services;
using System.Collections.ObjectModel;

namespace PasswordManager.Data
{
	public class DataTemplateSection : NotifyBase
	{
		public Guid sectionId { get; set; }
		private string _sectionName = "";
		public string sectionName
		{
			get
			{
				return _sectionName;
			}
			set
			{
				setProperty(ref _sectionName, value);
			}
		}
		private int _sectionOrder;
		public int sectionOrder
		{
			get
			{
				return _sectionOrder;
			}
			set
			{
				setProperty(ref _sectionOrder, value);
			}
		}

		public DataRecordTemplate? dataTemplate { get; set; }
		public Guid templateId
		{
			get
			{
				return ( dataTemplate != null ) ? dataTemplate.templateId : Guid.Empty;
			}
		}

		/// <summary>
		/// setTemplate walks this list in collection order when building a record's sections.
		/// </summary>
		public ObservableCollection<DataTemplateField> sectionFields { get; set; } = new ObservableCollection<DataTemplateField>();
	}
}
