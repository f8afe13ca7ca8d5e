/*
 * Imports a batch of login entries into a new folder, writing everything to SQLite in one
 * transaction and only then adding the folder and records to the in-memory lists. importAsync
 * builds the folder, then calls createRecordAsync for each item; that method creates the record,
 * its sections through addSectionAsync and their fields through addFieldAsync. Each step appends a
 * parameterized insert to one shared statement list instead of writing at once. Names, types,
 * notes and values are encrypted with DataCenter.dataCenter.dataPassword. The list is committed on
 * a worker thread, and a failed commit throws before recordItems or any subItems list is touched.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PasswordManager.Data;
namespace PasswordManager.Services.Import {
/// <summary>
/// Holds no state of its own: each import works on its own statement list and reads only the shared
/// DataCenter password and main library.
/// </summary>
public static class PasswordImportService {
    /// <summary>
    /// The parameter names in these statements must match the keys added by the helpers below.
    /// Backquoting lets identifiers such as the reserved word order serve as column names.
    /// </summary>
    private const string InsertGroupSql = "INSERT INTO `groups` (`id`, `name`, `parent_id`) VALUES (@id, @name, @parent_id)";
    private const string InsertRecordSql = "INSERT INTO `records` (`id`, `name`, `type`, `parent_id`, `created_at`, `notes`, `version`, `original_id`, `is_deleted`, `is_archive`, `is_draft`, `item_hash`) VALUES (@id, @name, @type, @parent_id, @created_at, @notes, @version, @original_id, @is_deleted, @is_archive, @is_draft, @item_hash)";
    private const string InsertSectionSql = "INSERT INTO `sections` (`id`, `name`, `order`, `record_id`) VALUES (@id, @name, @order, @record_id)";
    private const string InsertFieldSql = "INSERT INTO `fields` (`id`, `name`, `value`, `parent_id`, `type`, `template_id`, `is_required`) VALUES (@id, @name, @value, @parent_id, @type, @template_id, @is_required)";
    public static async Task<PasswordImportResult> importAsync(
        DataGroup parentFolder,
        string folderName,
        IReadOnlyList<PasswordImportItem> importItems,
        IProgress<int> progress = null,
        CancellationToken cancellationToken = default(CancellationToken)
    ) {
        // Both checks run before anything is encrypted or queued, so invalid input throws
        // ArgumentException with no side effects.
        if (string.IsNullOrWhiteSpace(folderName)) {
            throw new ArgumentException("An import folder name is required.", nameof(folderName));
        }
        if (importItems == null || importItems.Count == 0) {
            throw new ArgumentException("At least one record must be selected for import.", nameof(importItems));
        }
        // A null parent creates a top-level DataCategory; otherwise a DataGroup is nested under
        // the parent. The trimmed name is what gets stored, so "  Bank " becomes "Bank".
        DataGroup importedFolder = parentFolder == null ? new DataCategory() : new DataGroup();
        importedFolder.itemId = Guid.NewGuid();
        importedFolder.itemName = folderName.Trim();
        importedFolder.dataParent = parentFolder;
        List<SqliteStatement> statements = new List<SqliteStatement>();
        // The folder's insert is queued first, so it precedes every record row that references its
        // id within the transaction.
        NameValueCollection groupParameters = await groupParametersAsync(importedFolder);
        statements.Add(new SqliteStatement(InsertGroupSql, groupParameters));
        List<DataRecord> records = new List<DataRecord>();
        for (int itemIndex = 0; itemIndex < importItems.Count; itemIndex++) {
            cancellationToken.ThrowIfCancellationRequested();
            PasswordImportItem importItem = importItems[itemIndex];
            DataRecord record = await createRecordAsync(importedFolder, importItem, statements, cancellationToken);
            records.Add(record);
            // Building the statements covers 0 to 90 percent, and Math.Round rounds halves to
            // even. With 4 items the reports are 22, 45, 68 and 90, and 100 is reported only after
            // the commit.
            progress?.Report((int)Math.Round(90d * (itemIndex + 1) / importItems.Count));
        }
        // This is the final cancellation point, because Task.Run observes the token only before
        // its delegate starts, not during the transaction.
        cancellationToken.ThrowIfCancellationRequested();
        bool committed = await Task.Run(
            () => SqliteDb.mainDb().executeSqlTransaction(statements),
            cancellationToken
        );
        // The error text comes from the same mainDb instance that ran the transaction.
        if (!committed) {
            throw new InvalidOperationException("The import transaction could not be completed: " + SqliteDb.mainDb().Error);
        }
        // Records are attached only after a successful commit, keeping the in-memory folder
        // consistent with what the database holds.
        foreach (DataRecord record in records) {
            importedFolder.recordItems.Add(record);
        }
        importedFolder.isReady = true;
        // The folder becomes visible in the library or in its parent only as the last step, after
        // isReady is set.
        if (parentFolder == null) {
            DataCenter.dataCenter.mainLibrary.subItems.Add(importedFolder);
        } else {
            parentFolder.subItems.Add(importedFolder);
        }
        progress?.Report(100);
        // importedCount equals the number of input items, since each item yields exactly one
        // record.
        return new PasswordImportResult { importedFolder = importedFolder, importedCount = records.Count };
    }
    private static async Task<DataRecord> createRecordAsync(
        DataGroup importedFolder,
        PasswordImportItem importItem,
        List<SqliteStatement> statements,
        CancellationToken cancellationToken
    ) {
        // Every imported item becomes a record of type "Login", and null notes are stored as an
        // empty string.
        DataRecord record = new DataRecord {
            itemId = Guid.NewGuid(),
            itemName = importItem.name,
            dataGroup = importedFolder,
            dateTime = importItem.date,
            recordNotes = importItem.notes ?? "",
            recordType = "Login"
        };
        // The hash is computed from a fresh random GUID string (32 hex digits in "N" format), so
        // it does not depend on the record's content.
        record.itemHash = await CryptHelper.stringToMD5Async(Guid.NewGuid().ToString("N"));
        NameValueCollection recordParameters = await recordParametersAsync(record);
        statements.Add(new SqliteStatement(InsertRecordSql, recordParameters));
        // Section orders are fixed: the default section 0 holds user name and password, section 1
        // holds the website, and section 2 holds the extra fields.
        DataSection defaultSection = await addSectionAsync(record, "_DEFAULT_", 0, statements);
        await addFieldAsync(defaultSection, "User Name", importItem.username, "TEXT", statements);
        await addFieldAsync(defaultSection, "Password", importItem.password, "PASSWORD", statements);
        DataSection websiteSection = await addSectionAsync(record, "Website information", 1, statements);
        await addFieldAsync(websiteSection, "Website", importItem.website, "URL", statements);
        // Extra fields whose value is null, empty or whitespace are dropped; values "", "  " and
        // "x" leave one field.
        List<PasswordImportField> additionalFields = importItem.additionalFields
            .Where(field => !string.IsNullOrWhiteSpace(field.value))
            .ToList();
        // The "Imported fields" section is created only when at least one extra field survives the
        // filter, so no empty section is stored.
        if (additionalFields.Count > 0) {
            DataSection importedSection = await addSectionAsync(record, "Imported fields", 2, statements);
            foreach (PasswordImportField field in additionalFields) {
                cancellationToken.ThrowIfCancellationRequested();
                await addFieldAsync(importedSection, field.name, field.value, field.type, statements);
            }
        }
        return record;
    }
    private static async Task<DataSection> addSectionAsync(
        DataRecord record,
        string sectionName,
        int sectionOrder,
        List<SqliteStatement> statements
    ) {
        DataSection section = new DataSection {
            sectionId = Guid.NewGuid(),
            sectionName = sectionName,
            sectionOrder = sectionOrder,
            dataRecord = record
        };
        // The section is added to the record in memory at the same time as its insert is queued,
        // so the record's sections match the queued rows.
        record.recordSections.Add(section);
        NameValueCollection parameters = new NameValueCollection();
        parameters.Add("@id", section.sectionId.ToString());
        parameters.Add("@name", await CryptHelper.encryptStringAsync(section.sectionName, DataCenter.dataCenter.dataPassword));
        // The order is written as its decimal string, so 2 becomes "2".
        parameters.Add("@order", section.sectionOrder.ToString());
        parameters.Add("@record_id", record.itemId.ToString());
        statements.Add(new SqliteStatement(InsertSectionSql, parameters));
        return section;
    }
    private static async Task addFieldAsync(
        DataSection section,
        string fieldName,
        string fieldValue,
        string fieldType,
        List<SqliteStatement> statements
    ) {
        // A null value is stored as an empty string, and the field is linked to no template
        // through Guid.Empty.
        DataField field = new DataField {
            fieldId = Guid.NewGuid(),
            fieldName = fieldName,
            fieldValue = fieldValue ?? "",
            fieldType = fieldType,
            templateFieldId = Guid.Empty,
            dataSection = section
        };
        section.sectionFields.Add(field);
        NameValueCollection parameters = new NameValueCollection();
        parameters.Add("@id", field.fieldId.ToString());
        parameters.Add("@name", await CryptHelper.encryptStringAsync(field.fieldName, DataCenter.dataCenter.dataPassword));
        parameters.Add("@value", await CryptHelper.encryptStringAsync(field.fieldValue, DataCenter.dataCenter.dataPassword));
        parameters.Add("@parent_id", section.sectionId.ToString());
        // The type code is stored unencrypted, unlike the field's name and value.
        parameters.Add("@type", field.fieldType);
        parameters.Add("@template_id", Guid.Empty.ToString());
        parameters.Add("@is_required", "0");
        statements.Add(new SqliteStatement(InsertFieldSql, parameters));
    }
    private static async Task<NameValueCollection> groupParametersAsync(DataGroup group) {
        NameValueCollection parameters = new NameValueCollection();
        parameters.Add("@id", group.itemId.ToString());
        parameters.Add("@name", await CryptHelper.encryptStringAsync(group.itemName, DataCenter.dataCenter.dataPassword));
        // The parent id comes from the group's parentId property, which is set through the
        // dataParent assignment in importAsync.
        parameters.Add("@parent_id", group.parentId.ToString());
        return parameters;
    }
    private static async Task<NameValueCollection> recordParametersAsync(DataRecord record) {
        NameValueCollection parameters = new NameValueCollection();
        parameters.Add("@id", record.itemId.ToString());
        parameters.Add("@name", await CryptHelper.encryptStringAsync(record.itemName, DataCenter.dataCenter.dataPassword));
        parameters.Add("@type", await CryptHelper.encryptStringAsync(record.recordType, DataCenter.dataCenter.dataPassword));
        parameters.Add("@parent_id", record.dataGroup.itemId.ToString());
        // The creation time is stored as DateTime ticks, the count of 100-nanosecond intervals
        // since year 1, written as a decimal string.
        parameters.Add("@created_at", record.dateTime.Ticks.ToString());
        parameters.Add("@notes", await CryptHelper.encryptStringAsync(record.recordNotes, DataCenter.dataCenter.dataPassword));
        // An imported record starts at version 0 with no original (Guid.Empty), and all three
        // flags are set to zero.
        parameters.Add("@version", "0");
        parameters.Add("@original_id", Guid.Empty.ToString());
        parameters.Add("@is_deleted", "0");
        parameters.Add("@is_archive", "0");
        parameters.Add("@is_draft", "0");
        // The item hash is stored as computed, without encryption.
        parameters.Add("@item_hash", record.itemHash);
        return parameters;
    }
}
}
