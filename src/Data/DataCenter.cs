/*
 * Holds the vault's shared view-model state: the group tree, the selected group and record, the
 * filtered record list, the in-memory master password, and the loading and license flags, all
 * raising change notifications through NotifyBase. loadDataAsync builds the tree on a worker
 * thread and hands the finished tree to the UI dispatcher. Selecting a group or changing the
 * filter then rebuilds passwordItems from that group. The new, edit and trash actions write
 * through the managers and repositories, rebuild the list and select a record again. A
 * master-password change re-encrypts the stored values in a temporary copy of the database file
 * and swaps the copy in only after the new password verifies.
 */
using PasswordManager.Data.Managers.Field;
using PasswordManager.Data.Managers.Records;
using PasswordManager.Data.Repositories;
using PasswordManager.Properties;
using PasswordManager.Services;
using PasswordManager.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Data
{
    public class DataCenter : NotifyBase
    {
        /// <summary>
        /// Backing instance for the lazily created shared object; it stays null until dataCenter is
        /// first read.
        /// </summary>
        static private DataCenter _dataCenter = null;

        /// <summary>
        /// Assigned from outside. When it is null, loading still runs and only the progress-bar
        /// updates are skipped.
        /// </summary>
        public ProgressBar? progressIndicator;
        /// <summary>
        /// The first read creates the instance and runs initCenter once. Later reads, including
        /// those through getDC, return the same object.
        /// </summary>
        public static DataCenter dataCenter
        {
            get
            {
                if (null == _dataCenter)
                {
                    _dataCenter = new DataCenter();
                    _dataCenter.initCenter();
                }
                return _dataCenter;
            }
        }

        public static DataCenter getDC()
        {
            return dataCenter;
        }

        /// <summary>
        /// Root of the group tree. loadDataAsync replaces its subItems, and parentFor and
        /// findGroupById search from it.
        /// </summary>
        public DataGroup mainLibrary { get; set; } = new DataGroup();
        public DataGroup groupFavorites { get; set; } = new DataGroup();
        public DataGroup groupDeleted { get; set; } = new DataGroup();

        /// <summary>
        /// Assigning this field directly skips the notification, the counter reset and the list
        /// rebuild that the selectedGroup setter performs.
        /// </summary>
        public DataGroup? _selectedGroup;
        public DataGroup? selectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            set
            {
                setProperty(ref _selectedGroup, value);
                // Any change of group, including a change to null, drops the multi-selection
                // count.
                selectedRecordsCount = 0;
                if (null == value)
                {
                    selectedRecord = null;
                    passwordItems = new ObservableCollection<DataRecord>();
                }
                else
                {
                    // The returned task is not awaited, so the setter returns before the list is
                    // rebuilt. generatePasswordList itself discards results that arrive after the
                    // group or filter has changed.
                    generatePasswordList();
                }
            }
        }
       
        public DataRecord? _selectedRecord;
        public DataRecord? selectedRecord { 
            get
            {
                return _selectedRecord;
            }
            set
            {
                setProperty(ref _selectedRecord, value);
            }
        }

        private int _selectedRecordsCount = 0;
        /// <summary>
        /// The count of records currently selected in the list. The setter also announces
        /// hasMultipleSelectedRecords because that value is derived from this one.
        /// </summary>
        public int selectedRecordsCount
        {
            get { return _selectedRecordsCount; }
            set 
            {
                setProperty(ref _selectedRecordsCount, value);
                onPropertyChnaged(nameof(hasMultipleSelectedRecords));
            }
        }
        public bool hasMultipleSelectedRecords
        {
            get
            {
                // True only from two selected records upward: 0 or 1 gives false and 2 gives true.
                return 1 < selectedRecordsCount;
            }
        }

        private string _dataPassword = "";
        /// <summary>
        /// Both password-change methods replace this value only after re-encryption and the
        /// verifier update have succeeded, so it keeps the old password whenever a change fails.
        /// </summary>
        public string dataPassword { 
            get
            {
                return _dataPassword;
            }
            set
            {
                setProperty(ref _dataPassword, value);
            }
        }

        private bool _isVaultOpen = true;
        public bool isVaultOpen
        {
            get
            {
                return _isVaultOpen;
            }
            set
            {
                setProperty(ref _isVaultOpen, value);
            }
        }

        private bool _isDataLoading = false;
        public bool isDataLoading
        {
            get
            {
                return _isDataLoading;
            }
            set
            {
                setProperty(ref _isDataLoading, value);
            }
        }

        /// <summary>
        /// Starts as true. In this class it is changed only by showTrialWindow, after the key-entry
        /// window closes.
        /// </summary>
        private bool _isActivated = true;
        public bool isActivated
        {
            get { return _isActivated; }
            set { setProperty(ref _isActivated, value); }
        }

        private ObservableCollection<DataRecord> _passwordItems = new ObservableCollection<DataRecord>();
        public ObservableCollection<DataRecord> passwordItems {
            get
            {
                return _passwordItems;
            }
            set
            {
                setProperty(ref _passwordItems, value);
            }
        }

        private string _passwordFilter = "";
        public string passwordFilter
        {
            get
            {
                return _passwordFilter;
            }
            set
            {
                setProperty(ref _passwordFilter, value);
                // As with selectedGroup, the rebuild runs without being awaited.
                generatePasswordList();
            }
        }

        /// <summary>
        /// Rebuilds passwordItems from the selected group, filtered by name. With no selected group
        /// it returns and leaves the list as it is.
        /// </summary>
        public async Task generatePasswordList()
        {
            // The group and the filter are copied before the first await so that they can be
            // compared again once the records have been gathered.
            var selectedGroup = this.selectedGroup;
            var filter = this.passwordFilter ?? "";
            if (selectedGroup == null) { return; }

            List<DataRecord> recordItems = new List<DataRecord>();
            await selectedGroup.getPasswords(recordItems);

            // Case-insensitive substring match: the filter "mail" keeps "Gmail" because IndexOf
            // returns 1. An empty filter keeps every record with a name, since IndexOf of "" is 0.
            // Records with a null name drop out because null >= 0 is false.
            recordItems = recordItems.Where((x) => x.itemName?.IndexOf(filter, System.StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (selectedGroup == this.selectedGroup /* check, if user slected other folder until we wait */)
                {
                    if (filter == (this.passwordFilter ?? "")) // check, if user changed filter value while we wait
                    {
                        // A new collection is assigned instead of editing the old one, so the
                        // property setter raises a single change for the whole list.
                        passwordItems = new ObservableCollection<DataRecord>(recordItems);
                    }
                }
            });
        }

        /// <summary>
        /// Re-encrypts directly in the currently open database, without the copy-and-replace steps
        /// of changeMasterPasswordAsync. An exception from any repository stops the change before
        /// the verifier and the in-memory password are touched.
        /// </summary>
        internal async Task setNewPasword(string oldPassword, string newPassword)
        {
            await recryptDatabaseValuesAsync(oldPassword, newPassword);
            if (!await DatabaseRepos.setDatabasePassword(newPassword))
            {
                throw new InvalidOperationException("The master-password verification value could not be updated.");
            }
            // Update only the in-memory key after every encrypted value and stored
            // verifier has been written to the currently open database.
            dataCenter.dataPassword = newPassword;
        }

        /// <summary>Re-encrypts the complete open vault and switches to the new key only after verification.</summary>
        internal async Task changeMasterPasswordAsync(string oldPassword, string newPassword)
        {
            // The full path is resolved first so that the temporary and recovery files are placed
            // next to the real file.
            var databasePath = Path.GetFullPath(PathMap.dataDbPath);
            if (!File.Exists(databasePath))
            {
                throw new FileNotFoundException("The vault file was not found.", databasePath);
            }

            var databaseDirectory = Path.GetDirectoryName(databasePath)!;
            var operationId = Guid.NewGuid().ToString("N");
            // The copy sits in the same directory, which keeps it on the same volume as the vault,
            // as File.Replace requires. The random operation id keeps concurrent or leftover
            // copies from colliding. Example: for vault.db the copy is
            // ".vault.db.password-change-<id>.tmp", and its recovery file adds ".recovery".
            var temporaryPath = Path.Combine(databaseDirectory, "." + Path.GetFileName(databasePath) + ".password-change-" + operationId + ".tmp");
            var recoveryPath = temporaryPath + ".recovery";
            var database = SqliteDb.mainDb();
            // The previous error mode is saved so that the finally block can restore it. While it
            // is set to true, repository failures surface as exceptions instead of being absorbed.
            var previousThrowOnError = database.throwOnError;
            var databaseWasReplaced = false;

            try
            {
                // The connection is closed before copying so that the copy is taken from the file
                // as written, not while the database holds it open.
                database.CloseConnection();
                // Overwrite is false, so an existing file with the same name makes the copy throw
                // instead of silently replacing that file.
                File.Copy(databasePath, temporaryPath, false);

                database.throwOnError = true;
                // From this point every repository call operates on the temporary copy. The
                // original vault file is untouched until the swap.
                database.SetConnection(temporaryPath);
                await recryptDatabaseValuesAsync(oldPassword, newPassword);
                if (!await DatabaseRepos.setDatabasePassword(newPassword))
                {
                    throw new InvalidOperationException("The master-password verification value could not be updated.");
                }
                // The copy is read back with the new password before it is allowed to replace the
                // original.
                if (!await DatabaseRepos.checkDatabase(newPassword))
                {
                    throw new InvalidOperationException("The temporary vault could not be verified with the new password.");
                }

                database.CloseConnection();
                // Moves the re-encrypted copy over the vault and keeps the previous file at
                // recoveryPath. After this call the temporary file no longer exists under its own
                // name.
                File.Replace(temporaryPath, databasePath, recoveryPath, true);
                // From here on, any failure has to restore the vault from recoveryPath. The catch
                // and finally blocks rely on this flag.
                databaseWasReplaced = true;

                database.SetConnection(databasePath);
                // The swapped-in file is verified a second time through the real path before the
                // new password is accepted in memory.
                if (!await DatabaseRepos.checkDatabase(newPassword))
                {
                    throw new InvalidOperationException("The replaced vault could not be verified with the new password.");
                }

                dataPassword = newPassword;
                // Once the replaced vault has verified, the old-key copy is no longer needed. A
                // failed delete is ignored.
                TryDeleteFile(recoveryPath);
            }
            catch (Exception operationError)
            {
                // Tries to put the original vault back and reopen it. Any error during that
                // recovery is kept separately so that both errors can be reported.
                Exception? databaseError = null;
                try
                {
                    database.CloseConnection();
                    // Restoring is needed only if the swap already happened. Before the swap, the
                    // real file still holds the old encryption.
                    if (databaseWasReplaced && File.Exists(recoveryPath))
                    {
                        // Moves the old-key file back over the vault without keeping a backup, so
                        // the re-encrypted version is discarded.
                        File.Replace(recoveryPath, databasePath, null, true);
                        databaseWasReplaced = false;
                    }
                    database.SetConnection(databasePath);
                }
                catch (Exception innerError)
                {
                    databaseError = innerError;
                }

                // Recovery failed. The message points to the recovery file if it still exists, and
                // otherwise to the vault path.
                if (databaseError != null)
                {
                    var recoveryAdvice = File.Exists(recoveryPath)
                        ? "The recovery file was preserved at: " + recoveryPath
                        : "The original vault remains at: " + databasePath + ". Restart the application before using it.";
                    throw new InvalidOperationException("The master password could not be changed and the vault could not be reopened automatically. " + recoveryAdvice,
                        new AggregateException(operationError, databaseError));
                }

                throw new InvalidOperationException("The master password was not changed. The original vault was preserved.", operationError);
            }
            finally
            {
                // Runs on both success and failure. The temporary copy is deleted in every case,
                // but the recovery file is kept while databaseWasReplaced is still true, which
                // happens only when restoring failed, because it then holds the only old-key copy.
                database.throwOnError = previousThrowOnError;
                TryDeleteFile(temporaryPath);
                if (!databaseWasReplaced)
                {
                    TryDeleteFile(recoveryPath);
                }
            }
        }

        /// <summary>
        /// The eight repositories are processed in a fixed order. The first one that reports false
        /// throws, and the remaining ones are not processed.
        /// </summary>
        private static async Task recryptDatabaseValuesAsync(string oldPassword, string newPassword)
        {
            EnsureRecrypted(await FieldsRepos.recryptValues(oldPassword, newPassword), "fields");
            EnsureRecrypted(await GroupsRepos.recryptValues(oldPassword, newPassword), "folders");
            EnsureRecrypted(await RecordsRepos.recryptValues(oldPassword, newPassword), "records");
            EnsureRecrypted(await SectionsRepos.recryptValues(oldPassword, newPassword), "sections");
            EnsureRecrypted(await TemplateFieldsRepos.recryptValues(oldPassword, newPassword), "template fields");
            EnsureRecrypted(await TemplateSectionsRepos.recryptValues(oldPassword, newPassword), "template sections");
            EnsureRecrypted(await TemplatesRepos.recryptValues(oldPassword, newPassword), "templates");
            EnsureRecrypted(await FilesRepos.recryptValues(oldPassword, newPassword), "files");
        }

        /// <summary>
        /// Turns a false result into an exception whose message names the data set, for example
        /// "Failed to re-encrypt folders.".
        /// </summary>
        private static void EnsureRecrypted(bool result, string dataName)
        {
            if (!result)
            {
                throw new InvalidOperationException("Failed to re-encrypt " + dataName + ".");
            }
        }

        /// <summary>
        /// Deletes the file if it exists and ignores any error, so cleanup cannot hide the
        /// exception already in flight.
        /// </summary>
        private static void TryDeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch
            {
                // Temporary-file cleanup must not replace the original account or
                // re-encryption failure message. Leftover ciphertext is still encrypted.
            }
        }

        private void initCenter()
        {
            // Vault data is loaded on demand (see loadDataAsync). Do not read the
            // whole database here — the first vault screen must paint before any rows load.
        }

        internal DataGroup? findGroupById(Guid groupId)
        {
            return mainLibrary.findGroupById(groupId);
        }

        /// <summary>
        /// Finds the group that directly holds dataItem, comparing by reference. It checks
        /// mainLibrary's own subgroups and records first, then asks each non-null subgroup in
        /// order, and the first match wins. It returns null if nothing holds the item.
        /// </summary>
        public DataGroup? parentFor(object dataItem)
        {
            if (null != mainLibrary.subItems.FirstOrDefault((x) => x == dataItem))
            {
                return mainLibrary;
            }
            if (null != mainLibrary.recordItems.FirstOrDefault((x) => x == dataItem))
            {
                return mainLibrary;
            }
            foreach (var subGroup in mainLibrary.subItems.Where((x) => x != null))
            {
                var parentGroup = subGroup.parentFor(dataItem);
                if (null != parentGroup)
                {
                    return parentGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the whole group tree on a thread-pool thread. Progress is reported at 0 at the
        /// start, at 10 after the category list has been read, after each category, and at 100 at
        /// the end. UI objects are touched only through the dispatcher.
        /// </summary>
        public Task loadDataAsync()
        {
            return Task.Run(async () =>
            {
                await loadDataReportAsync(0);
                // If the file is missing, the error is shown and loading continues without opening
                // a connection to that path.
                if (File.Exists(PathMap.dataDbPath))
                {
                    SqliteDb.mainDb().SetConnection(PathMap.dataDbPath);
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(Resources.error_FileNotFound.Replace("{{FILE_PATH}}", PathMap.dataDbPath), Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                }

                List<DataGroup> resultGroups = new List<DataGroup>();
                // The groups returned for a null parent become the top-level categories.
                List<DataGroup> dataCategories = await GroupsRepos.itemsByGroup(null);
                await loadDataReportAsync(10);
                for (int categoryIndex = 0; categoryIndex < dataCategories.Count; categoryIndex++)
                {
                    // Each group is converted into a parentless DataCategory, and its contents are
                    // loaded before the next category starts.
                    var dataCategory = DataCategory.fromGroup(dataCategories[categoryIndex]);
                    resultGroups.Add(dataCategory);
                    await dataCategory.loadGroupAsync();
                    // Spreads the categories over the range 10 to 95. With three categories the
                    // steps are 38, 67 and 95 (85 × 1/3 = 28.33 rounds to 28, 56.67 rounds to 57,
                    // and 85). With no categories the loop does not run, so no division by zero
                    // occurs.
                    int progressPercentage = 10 + (int)Math.Round(85d * (categoryIndex + 1) / dataCategories.Count);
                    await loadDataReportAsync(progressPercentage);
                }

                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // The tree is attached in a single assignment on the UI thread, after every
                    // category has loaded, so a half-built tree is never shown.
                    dataCenter.mainLibrary.subItems = new ObservableCollection<DataGroup>(resultGroups);
                });
                await loadDataReportAsync(100);
                await loadDataFinishAsync();
            });
        }

        private async Task loadDataReportAsync(int progressPercentage)
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Each progress report sets the loading flag again, and only loadDataFinishAsync
                // clears it.
                isDataLoading = true;
                if (null != progressIndicator)
                {
                    progressIndicator.Value = progressPercentage;
                    progressIndicator.Visibility = Visibility.Visible;
                }
            });
            // A short pause between progress steps after the UI update has been queued.
            await Task.Delay(1);
        }

        private async Task loadDataFinishAsync()
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                isDataLoading = false;
                if (null != progressIndicator)
                {
                    progressIndicator.Value = 0;
                    progressIndicator.Visibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Adds a record to parentGroup. It returns without effect if parentGroup is null, if the
        /// trial check refuses, or if the dialog is cancelled. Because the method is async void,
        /// its caller cannot await it or catch its exceptions.
        /// </summary>
        public async void actionNewRecord(DataGroup parentGroup)
        {
            if (null == parentGroup) { return; }
            if (!await showTrialWindow()) { return; }

            var recordWindow = new NewRecordFromTemplateWindow();
            recordWindow.viewModel.dataGroup = parentGroup;
            recordWindow.Owner = System.Windows.Application.Current.MainWindow;
            if (!recordWindow.ShowDialog().Value) { return; }

            // Only a confirmed dialog reaches this point. The filled record from the window is
            // written as a new stored record.
            var newRecord = await storeNewRecordAsync(parentGroup, recordWindow.viewModel.dataRecord);

            // The new record is found again in the rebuilt list by its hash. If it is hidden by
            // the current group or filter, the selection stays as it was.
            string newRecordHash = newRecord.itemHash;
            await generatePasswordList();
            var addedRecord = passwordItems.FirstOrDefault((x) => x.itemHash == newRecordHash);
            if (null != addedRecord)
            {
                selectedRecord = addedRecord;
            }
        }

        /// <summary>
        /// Writes the record filled in the new-record window into parentGroup, with its notes,
        /// sections, fields and files.
        /// </summary>
        internal static async Task<DataRecord> storeNewRecordAsync(DataGroup parentGroup, DataRecord filledRecord)
        {
            // The record is created and written before its sections, so that each section can be
            // attached to an existing record.
            var newRecord = await RecordsManager.newRecordAsync(parentGroup, filledRecord.itemName, filledRecord.recordType);
            newRecord.recordNotes = filledRecord.recordNotes;
            await newRecord.writeChangesAsync();
            foreach (var dataSection in filledRecord.recordSections)
            {
                var newSection = await RecordsManager.newSectionAsync(newRecord, dataSection.sectionName);
                foreach (var dataField in dataSection.sectionFields)
                {
                    var newField = await FieldManager.newFieldAsync(newSection, dataField.fieldName, dataField.fieldType, dataField.fieldValue, dataField.fieldDescription, dataField.isRequired, dataField.templateFieldId);
                    // File bytes are stored only for binary fields with a non-empty payload. The
                    // field then gets the file description read back by id instead of the
                    // in-memory object.
                    if (dataField.isBinaryFile && dataField.dataFile.fileBytes != null && dataField.dataFile.fileBytes.Length != 0)
                    {
                        await FilesRepos.insertItem(dataField.dataFile);
                        newField.dataFile = await FilesRepos.itemDescriptionById(dataField.dataFile.fileId);
                    }
                }
            }
            return newRecord;
        }

        public async Task actionMoveRecordToTrashAsync(DataRecord dataRecord)
        {
            if (null == dataRecord) { return; }
            await actionMoveRecordsToTrashAsync(new DataRecord[] { dataRecord });
        }

        /// <summary>
        /// Moves records to the trash and, if the selected record was among them, selects the
        /// record now at the same list position.
        /// </summary>
        public async Task actionMoveRecordsToTrashAsync(IReadOnlyList<DataRecord> dataRecords)
        {
            if (null == dataRecords) { return; }

            // Null entries are dropped and records are de-duplicated by itemId, keeping the first
            // of each. If nothing remains, nothing is done.
            var recordsToDelete = dataRecords
                .Where((record) => record != null)
                .GroupBy((record) => record.itemId)
                .Select((group) => group.First())
                .ToList();
            if (recordsToDelete.Count == 0) { return; }

            var deletedRecordIds = recordsToDelete.Select((record) => record.itemId).ToHashSet();
            var groupBeforeDelete = selectedGroup;
            var filterBeforeDelete = passwordFilter ?? "";
            // The smallest list position among the records being deleted, or -1 if none of them is
            // visible in the current list.
            int deletedRecordIndex = passwordItems
                .Select((record, index) => new { record, index })
                .Where((item) => deletedRecordIds.Contains(item.record.itemId))
                .Select((item) => item.index)
                .DefaultIfEmpty(-1)
                .Min();
            bool deletedRecordWasSelected = selectedRecord != null && deletedRecordIds.Contains(selectedRecord.itemId);

            await RecordsManager.moveToTrashAsync(recordsToDelete);
            foreach (var deletedRecord in recordsToDelete)
            {
                // The records are also removed from their in-memory groups, so the rebuilt list no
                // longer contains them.
                deletedRecord.dataGroup?.recordItems.Remove(deletedRecord);
            }
            if (deletedRecordWasSelected)
            {
                selectedRecord = null;
            }
            selectedRecordsCount = 0;
            await generatePasswordList();

            // A replacement is chosen only if the selected record was deleted, at least one
            // deleted record was visible, records remain, and neither the group nor the filter
            // changed during the awaits.
            if (deletedRecordWasSelected && 0 <= deletedRecordIndex && 0 < passwordItems.Count && groupBeforeDelete == selectedGroup)
            {
                if (filterBeforeDelete == (passwordFilter ?? ""))
                {
                    // Stays at the same position, clamped to the end. Example: deleting B and C
                    // (first index 1) from A, B, C, D leaves A, D and selects D. Deleting D (index
                    // 3) from A, B, C, D leaves A, B, C, and Math.Min(3, 2) selects C.
                    int nextIndex = Math.Min(deletedRecordIndex, passwordItems.Count - 1);
                    selectedRecord = passwordItems[nextIndex];
                }
            }
        }

        /// <summary>
        /// Edits a copy of the record. A confirmed dialog archives the old version and saves the
        /// copy, while a cancelled dialog deletes the copy. It returns true only when the edit is
        /// saved.
        /// </summary>
        public async Task<bool> actionEditRecordAsync(DataRecord dataRecord)
        {
            if (null == dataRecord) { return false; }

            var currentVersion = dataRecord;
            // The hash is captured before editing so that the edited record can be found in the
            // rebuilt list.
            string selectedItemHash = currentVersion.itemHash;
            var newVersionOfRecord = await RecordsManager.makeRecordVersionAsync(currentVersion);
            var recordWindow = new EditRecordWindow();
            recordWindow.Owner = System.Windows.Application.Current.MainWindow;
            recordWindow.viewModel.initViewModel(newVersionOfRecord);

            bool? editResult;
            try
            {
                editResult = recordWindow.ShowDialog();
            }
            catch
            {
                await RecordsManager.deleteRecordAsync(newVersionOfRecord);
                reselectRecord(currentVersion);
                throw;
            }

            // Both false and null from ShowDialog count as cancel.
            if (editResult.GetValueOrDefault())
            {
                await saveRecordVersionAsync(currentVersion, newVersionOfRecord);

                await generatePasswordList();
                // Falls back to the saved copy itself when no record in the rebuilt list has the
                // captured hash.
                var editedRecord = passwordItems.FirstOrDefault((x) => x.itemHash == selectedItemHash) ?? newVersionOfRecord;
                reselectRecord(editedRecord);
                return true;
            }

            await RecordsManager.deleteRecordAsync(newVersionOfRecord);
            reselectRecord(currentVersion);
            return false;
        }

        /// <summary>
        /// The save steps of actionEditRecordAsync once the dialog returns true: archives the old
        /// version and writes the edited new version in its place.
        /// </summary>
        internal static async Task saveRecordVersionAsync(DataRecord currentVersion, DataRecord newVersionOfRecord)
        {
            // Precondition: currentVersion has a non-null dataGroup and is contained in its
            // recordItems. Otherwise IndexOf returns -1 and Insert throws.
            currentVersion.isArchive = true;
            await RecordsRepos.updateItem(currentVersion);
            int recordIndex = currentVersion.dataGroup.recordItems.IndexOf(currentVersion);
            // Inserting before removing keeps the position. Example: A, B, C with B at index 1
            // becomes A, N, B, C, and then A, N, C.
            currentVersion.dataGroup.recordItems.Insert(recordIndex, newVersionOfRecord);
            currentVersion.dataGroup.recordItems.Remove(currentVersion);
            newVersionOfRecord.dataGroup = currentVersion.dataGroup;
            // The archived version is detached from the tree, and the new version takes over the
            // group.
            currentVersion.dataGroup = null;

            // The dialog edited newVersionOfRecord in place, and saving clears its draft flag.
            newVersionOfRecord.isDraft = false;
            await RecordsRepos.updateItem(newVersionOfRecord);
            foreach (var dataSection in newVersionOfRecord.recordSections)
            {
                await SectionsRepos.insertOrUpdate(dataSection);
                foreach (var dataField in dataSection.sectionFields)
                {
                    await FieldsRepos.insertOrUpdate(dataField);
                    // As in storeNewRecordAsync, only non-empty binary payloads are written, and
                    // the field then holds the description read back by id.
                    if (dataField.isBinaryFile && dataField.dataFile.fileBytes != null && dataField.dataFile.fileBytes.Length != 0)
                    {
                        await FilesRepos.insertItem(dataField.dataFile);
                        dataField.dataFile = await FilesRepos.itemDescriptionById(dataField.dataFile.fileId);
                    }
                }
            }
        }

        /// <summary>
        /// Assigning null first turns a re-selection of the same record into a change from null to
        /// that record.
        /// </summary>
        private void reselectRecord(DataRecord dataRecord)
        {
            selectedRecord = null;
            selectedRecord = dataRecord;
        }

        /// <summary>
        /// Returns true if licensed, or if adding recordsToAdd keeps the vault within the trial's
        /// 10 active records. Names no WPF type, so a test can run it.
        /// </summary>
        public async Task<bool> trialAllowsRecordsAsync(int recordsToAdd)
        {
            if (await LicenseHelper.checkLicenseAsync())
            {
                return true;
            }

            int activeRecordsCount = await RecordsRepos.itemsActiveCount();
            // Example: with 9 active records, adding 1 gives 10 and is allowed, while adding 2
            // gives 11 and is refused.
            return 10 >= activeRecordsCount + recordsToAdd;
        }

        /// <summary>
        /// Returns true if the trial rule allows adding recordsToAdd records (1 for a new record).
        /// Otherwise the trial window decides: accepting it opens key entry, and the result follows
        /// a fresh license check.
        /// </summary>
        public async Task<bool> showTrialWindow(int recordsToAdd = 1)
        {
            if (await trialAllowsRecordsAsync(recordsToAdd))
            {
                return true;
            }

            if (new TrialWindow() { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog().Value)
            {
                // The key window's result is ignored, and a fresh license check decides the
                // outcome instead.
                new RegkeyWindow() { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
                // This is the only place where isActivated changes.
                isActivated = await LicenseHelper.checkLicenseAsync();
                return isActivated;
            }
            return false;
        }

        public string systemInfo()
        {
            // Joins the machine name in lower and upper case, then the user name in lower and
            // upper case. Example: machine "Box" and user "u" give "boxBOXuU".
            return Environment.MachineName.ToLower() + Environment.MachineName.ToUpper() + Environment.UserName.ToLower() + Environment.UserName.ToUpper();
        }
    }
}
