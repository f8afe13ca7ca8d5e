/*
 * Holds a named record template with change notification and its list of template sections, which
 * DataRecord.setTemplate copies into a new record.
 */
using PasswordManager.Services;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace PasswordManager.Data
{
	public class DataRecordTemplate : NotifyBase
	{
		public Guid templateId { get; set; }
		private string _templateName = "";
		public string templateName
		{
			get
			{
				return _templateName;
			}
			set
			{
				setProperty(ref _templateName, value);
			}
		}
		public ObservableCollection<DataTemplateSection> templateSections { get; set; } = new ObservableCollection<DataTemplateSection>();
	}
}
