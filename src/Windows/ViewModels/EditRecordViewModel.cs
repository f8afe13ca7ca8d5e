/*
 * Edit-record view model that splits the record's sections into the one named "_DEFAULT_" and the
 * others, ordered by sectionOrder, for binding.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System.Collections.ObjectModel;
using System.Linq;

namespace PasswordManager.Windows.ViewModels
{
    public class EditRecordViewModel : NotifyBase
    {
        /// <summary>
        /// initViewModel leaves this untouched; it keeps whatever value was assigned separately.
        /// </summary>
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

        public void initViewModel(DataRecord dataRecord)
        {
            this.dataRecord = dataRecord;

            // FirstOrDefault yields null when no section is named "_DEFAULT_", so bindings must
            // tolerate a null default section.
            currentDefaultSection = dataRecord.recordSections.FirstOrDefault(x => x.sectionName == "_DEFAULT_");

            // Clearing first stops sections from a previously loaded record from staying in the
            // list when the view model is reinitialised.
            currentOtherSections.Clear();
            foreach(var item in dataRecord.recordSections.Where(x => x.sectionName != "_DEFAULT_").OrderBy(x => x.sectionOrder)) {
                currentOtherSections.Add(item);
            }
        }
    }
}
