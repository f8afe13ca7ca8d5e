/*
 * Holds one section of a record and its fields, with a back-reference to the owning record.
 * recordId is read through that reference and is Guid.Empty while the section is detached.
 */
using PasswordManager.Services;
using System.Collections.ObjectModel;

namespace PasswordManager.Data
{
	public class DataSection : NotifyBase
	{
		public Guid sectionId { get; set; }
		public DataRecord? dataRecord { get; set; }
		public Guid recordId
		{
			get
			{
				return ( dataRecord != null ) ? dataRecord.itemId : Guid.Empty;
			}
		}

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

		/// <summary>
		/// setTemplate copies this from the template section; nothing shown here sorts by it.
		/// </summary>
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

		public ObservableCollection<DataField> sectionFields { get; set; } = new ObservableCollection<DataField>();
	}
}
