/*
 * Creates, versions, copies, moves, trashes and deletes password records and adds their sections,
 * creating fields through FieldManager and attached files through FilesRepos. Each creation
 * inserts a row, reads it back by id and links the object read back into its parent's in-memory
 * collection. The batch move and trash methods filter their input and save every change in a
 * single repository call. They update the in-memory records only after that call reports success,
 * and throw otherwise.
 */
using PasswordManager.Converters;
using PasswordManager.Data.Managers.Field;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Data.SQLite;
using System.Windows.Interop;
namespace PasswordManager.Data.Managers.Records
{
    public class RecordsManager
    {
        public static async Task deleteRecordAsync(DataRecord dataRecord)
        {
            // Only the database is changed here. The record stays in its group's recordItems and
            // keeps its sections in memory.
            if (!await RecordsRepos.deleteItemWithChildren(dataRecord.itemId))
            {
                throw new InvalidOperationException("Failed to delete the record and its related data.");
            }
        }
        public static async Task<DataRecord> makeRecordVersionAsync(DataRecord originalRecord)
        {
            // Every version points at the first record's id. Versioning A (originalId empty,
            // version 1) gives originalId A and version 2, and versioning that copy gives
            // originalId A again and version 3.
            Guid guidOriginalId;
            if (originalRecord.originalId == Guid.Empty)
            {
                guidOriginalId = originalRecord.itemId;
            }
            else
            {
                guidOriginalId = originalRecord.originalId;
            }
            // The version keeps the source's itemHash and group and starts as a draft. It is not
            // added to the group's recordItems.
            var dataRecord = new DataRecord
            {
                itemId = System.Guid.NewGuid(),
                originalId = guidOriginalId,
                dataGroup = originalRecord.dataGroup,
                dateTime = System.DateTime.Now,
                isDeleted = false,
                itemName = originalRecord.itemName,
                parentId = originalRecord.parentId,
                recordNotes = originalRecord.recordNotes,
                recordType = originalRecord.recordType,
                recordVersion = originalRecord.recordVersion + 1,
                isDraft = true,
                itemHash = originalRecord.itemHash
            };
            await RecordsRepos.insertItem(dataRecord);
            dataRecord = await RecordsRepos.itemById(dataRecord.itemId);


            dataRecord.dataGroup = originalRecord.dataGroup;
            // Sections are copied in list order, and newSectionAsync numbers them 1, 2, 3 in that
            // order.
            foreach (var dataSection in originalRecord.recordSections)
            {
                var copySection = await newSectionAsync(dataRecord, dataSection.sectionName);
                foreach (var dataField in dataSection.sectionFields)
                {
                    var copyField = await FieldManager.newFieldAsync(copySection, dataField.fieldName, dataField.fieldType, dataField.fieldValue, dataField.fieldDescription, dataField.isRequired, dataField.templateFieldId);
                    // The copy shares the source's dataFile object and copies its field value as
                    // is. No new file row is written, unlike duplicateRecordAsync.
                    copyField.dataFile = dataField.dataFile;
                }
            }
            return dataRecord;
        }
        /// <summary>
        /// Copies a record into its own folder as a new record with its own id and hash: name,
        /// notes, sections in their order, fields, and each attached file under a new file id.
        /// The source record is left as it is.
        /// </summary>
        public static async Task<DataRecord> duplicateRecordAsync(DataRecord sourceRecord)
        {
            // newRecordAsync gives the copy a fresh id and hash and adds it to the source's group.
            // The notes are set afterwards and saved with writeChangesAsync.
            var copyRecord = await newRecordAsync(sourceRecord.dataGroup, sourceRecord.itemName, sourceRecord.recordType);
            copyRecord.recordNotes = sourceRecord.recordNotes;
            await copyRecord.writeChangesAsync();
            // Sorting by sectionOrder gives the copy's sections orders 1 to n in the source's
            // order, even if the list is held in another order.
            foreach (var dataSection in sourceRecord.recordSections.OrderBy(x => x.sectionOrder))
            {
                var copySection = await newSectionAsync(copyRecord, dataSection.sectionName);
                foreach (var dataField in dataSection.sectionFields)
                {
                    // A file field holds its file id as its value, so the copy gets its own file
                    // with the same bytes and points at it.
                    string fieldValue = dataField.fieldValue;
                    DataFile? copyFile = null;
                    // A file field whose dataFile id is Guid.Empty keeps its value as is and gets
                    // no file copy.
                    if (dataField.isBinaryFile && Guid.Empty != dataField.dataFile.fileId)
                    {
                        copyFile = await FilesRepos.itemById(dataField.dataFile.fileId);
                        // The full file is loaded, given a new id and inserted again, so the copy
                        // and the source refer to separate file rows.
                        copyFile.fileId = Guid.NewGuid();
                        await FilesRepos.insertItem(copyFile);
                        fieldValue = copyFile.fileId.ToString();
                    }
                    var copyField = await FieldManager.newFieldAsync(copySection, dataField.fieldName, dataField.fieldType, fieldValue, dataField.fieldDescription, dataField.isRequired, dataField.templateFieldId);
                    if (copyFile != null)
                    {
                        // The field keeps only the file description read back, not the full file
                        // loaded above.
                        copyField.dataFile = await FilesRepos.itemDescriptionById(copyFile.fileId);
                    }
                }
            }
            return copyRecord;
        }
        public static async Task moveRecordAsync(DataRecord dataRecord, DataGroup targetGroup)
        {
            if (dataRecord == null)
            {
                throw new ArgumentNullException(nameof(dataRecord));
            }
            await moveRecordsAsync(new[] { dataRecord }, targetGroup);
        }
        public static async Task moveRecordsAsync(IReadOnlyList<DataRecord> dataRecords, DataGroup targetGroup)
        {
            if (dataRecords == null)
            {
                throw new ArgumentNullException(nameof(dataRecords));
            }
            if (targetGroup == null)
            {
                throw new ArgumentNullException(nameof(targetGroup));
            }
            // Example: for [A, A2, B], where A2 has A's itemId and B already sits in targetGroup,
            // only A is kept. Duplicates are matched by id, but the group test is by reference.
            var recordsToMove = dataRecords
                .Where(record => record != null)
                .GroupBy(record => record.itemId)
                .Select(group => group.First())
                .Where(record => !ReferenceEquals(record.dataGroup, targetGroup))
                .ToList();
            if (recordsToMove.Count == 0)
            {
                return;
            }
            // This is checked before anything is saved, so a single record without a group stops
            // the whole batch.
            if (recordsToMove.Any(record => record.dataGroup == null))
            {
                throw new InvalidOperationException("The source folder could not be determined.");
            }
            // All parent ids change in one call. If it reports failure, nothing in memory is
            // changed.
            var moved = await RecordsRepos.updateParents(recordsToMove.Select(record => record.itemId).ToList(), targetGroup.itemId);

            if (!moved)
            {
                throw new InvalidOperationException("The destination folder could not be saved.");
            }
            foreach (var record in recordsToMove)
            {
                record.dataGroup.recordItems.Remove(record);
                if (!targetGroup.recordItems.Contains(record))
                {
                    targetGroup.recordItems.Add(record);
                }

                // Both the stored parentId and the dataGroup link are updated, so a later move
                // starts from the new folder.
                record.parentId = targetGroup.itemId;
                record.dataGroup = targetGroup;


            }
        }
        public static async Task moveToTrashAsync(DataRecord dataRecord)
        {
            if (dataRecord == null)
            {
                throw new ArgumentNullException(nameof(dataRecord));
            }
            await moveToTrashAsync(new[] { dataRecord });
        }
        public static async Task moveToTrashAsync(IReadOnlyList<DataRecord> dataRecords)
        {
            if (dataRecords == null)
            {
                throw new ArgumentNullException(nameof(dataRecords));
            }
            // Example: [A, A, B] where B is already deleted marks only A. Records already in the
            // trash and repeated ids are skipped before saving.
            var recordsToDelete = dataRecords
                .Where(record => record != null && !record.isDeleted)
                .GroupBy(record => record.itemId)
                .Select(group => group.First())
                .ToList();
            if (recordsToDelete.Count == 0)
            {
                return;
            }
            var deleted = await RecordsRepos.markDeleted(recordsToDelete.Select(record => record.itemId).ToList());
            if (!deleted)
            {
                throw new InvalidOperationException("The selected records could not be moved to deleted items.");
            }
            foreach (var record in recordsToDelete)
            {
                // Trashing only sets isDeleted, and the records stay in their groups' recordItems.
                record.isDeleted = true;
            }
        }
        public static async Task<DataRecord> newRecordAsync(DataGroup parentGroup, string recordName, string recordType = "TEXT")
        {
            var dataRecord = new DataRecord
            {
                itemId = System.Guid.NewGuid(),
                itemName = recordName,
                dataGroup = parentGroup,
                dateTime = System.DateTime.Now,
                recordType = recordType,
                itemHash = await CryptHelper.stringToMD5Async(System.DateTime.Now.ToString() + System.Guid.NewGuid().ToString())
            };
            await RecordsRepos.insertOrUpdate(dataRecord);
            dataRecord = await RecordsRepos.itemById(dataRecord.itemId);
            parentGroup.recordItems.Add(dataRecord);
            dataRecord.dataGroup = parentGroup;
            return dataRecord;
        }
        public static async Task<DataSection> newSectionAsync(DataRecord dataRecord, string sectionName)
        {
            var dataSection = new DataSection
            {
                sectionId = System.Guid.NewGuid(),
                sectionName = sectionName,
                dataRecord = dataRecord,
                sectionOrder = dataRecord.recordSections.Count + 1
            };
            await SectionsRepos.insertItem(dataSection);
            dataSection = await SectionsRepos.itemById(dataRecord, dataSection.sectionId);
            dataRecord.recordSections.Add(dataSection);
            dataSection.dataRecord = dataRecord;
            return dataSection;
        }
       
      
    }
}
