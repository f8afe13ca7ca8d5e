/*
 * Lets the user step through a record's saved versions, from the original through archived copies
 * to the current one. Setting viewModel.dataRecord builds historyItems and selects the record
 * itself. The Previous and Next handlers move currentRecord one position in that list. Each
 * selection raises onChanged, which the window uses to enable or disable the two buttons.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PasswordManager.Windows
{
    /// <summary>
    /// Interaction logic for HistoryWindow.xaml
    /// </summary>
    public partial class HistoryWindow : Window
    {
        public ViewModel viewModel { get; set; } = new();

        public HistoryWindow()
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.onChanged += (_, _) => updateButtonsState();
        }

        private async void nextRecordClicked(
            object sender,
            RoutedEventArgs e)
        {
            // The position comes from searching historyItems for currentRecord. If currentRecord
            // is not in the list, IndexOf gives -1 and Next moves to the first entry.
            int currentIndex = viewModel.historyItems.IndexOf(viewModel.currentRecord!);
            currentIndex += 1;
            if(currentIndex < viewModel.historyItems.Count)
            {
                await viewModel.setCurrentRecordAsync(viewModel.historyItems[currentIndex]);
            }
        }

        private async void previousRecordClicked(
            object sender,
            RoutedEventArgs e)
        {
            int currentIndex = viewModel.historyItems.IndexOf(viewModel.currentRecord!);
            currentIndex -= 1;
            if (0 <= currentIndex)
            {
                await viewModel.setCurrentRecordAsync(viewModel.historyItems[currentIndex]);
            }
        }

        /// <summary>
        /// Previous is enabled only past the first entry and Next only before the last. In a
        /// four-item list at index 3, Previous is on and Next off; a one-item list turns both off.
        /// </summary>
        private void updateButtonsState()
        {
            int currentIndex = viewModel.historyItems.IndexOf(viewModel.currentRecord!);
            if (0 < currentIndex) btnPrevious.IsEnabled = true;
            else btnPrevious.IsEnabled = false;

            if (currentIndex < viewModel.historyItems.Count - 1) btnNext.IsEnabled = true;
            else btnNext.IsEnabled = false;
        }

        private void close_Clicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public class ViewModel : NotifyBase
        {
            public event EventHandler? onChanged;

            private DataRecord? _dataRecord;
            public DataRecord? dataRecord
            {
                get => _dataRecord;
                set
                {
                    setProperty(ref _dataRecord, value);
                    getHistoryItems();
                }
            }

            private DataRecord? _currentRecord;
            public DataRecord? currentRecord
            {
                get => _currentRecord;
                set
                {
                    setProperty(ref _currentRecord, value);
                    // currentVersionLabel is computed from currentRecord, so its change is
                    // announced here for bindings to refresh.
                    onPropertyChnaged(nameof(currentVersionLabel));
                }
            }

            public string currentVersionLabel
            {
                get
                {
                    // The record the window was opened for is labelled the current version, and
                    // any other entry shows its versionNumber.
                    if (currentRecord != dataRecord)
                        return $"Version: {currentRecord?.versionNumber}";
                    else
                        return "Current version";
                }
            }
            

            /// <summary>
            /// Builds the list oldest first: the record found by originalId, then archived records,
            /// skipping repeated itemIds and the current record's own itemId, and dataRecord last.
            /// For original A, archived B and C, and current D, the list is A, B, C, D, with D
            /// selected, so Next starts disabled.
            /// </summary>
            private async Task getHistoryItems()
            {
                // A record that was never edited has no originalId, and no history but itself.
                List<DataRecord> archivedRecords = new();
                historyItems = new();
                if (dataRecord!.originalId != Guid.Empty)
                {
                    archivedRecords = await RecordsRepos.historyRecords(dataRecord!);
                    DataRecord? originalRecord = await RecordsRepos.itemById(dataRecord!.originalId);
                    if (null != originalRecord) historyItems.Add(originalRecord);
                }
                foreach (DataRecord? archivedRecord in archivedRecords)
                {
                    if (null != archivedRecord
                        && historyItems.All(item => item.itemId != archivedRecord.itemId)
                        && archivedRecord.itemId != dataRecord!.itemId)
                    {
                        historyItems.Add(archivedRecord);
                    }
                }
                historyItems.Add(dataRecord!);
                await setCurrentRecordAsync(dataRecord);
            }

            public List<DataRecord> historyItems = new();

            public async Task setCurrentRecordAsync(DataRecord? currentItem)
            {
                if(currentItem != null)
                {
                    // Entries without a dataGroup are loaded from the database first and then take
                    // the viewed record's group, so dataRecord must already have one.
                    if(null == currentItem.dataGroup)
                    {
                        await currentItem.loadFromDbAsync();
                        currentItem.dataGroup = dataRecord!.dataGroup;
                    }
                    currentRecord = currentItem;
                    onChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
