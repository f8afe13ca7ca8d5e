/*
 * Stores and loads password-manager records in the SQLite `records` table, running most methods
 * inside Task.Run so callers await the database work. Name, type and notes are encrypted with
 * DataCenter.dataCenter.dataPassword by insertItem and updateItem and decrypted by the three
 * readers, while ids, flags, version, ticks and item_hash are stored as plain strings. The readers
 * share one column list and map it by position into DataRecord. Deletion comes as a soft form that
 * sets is_deleted and hard forms that remove rows, and recryptValues rewrites the encrypted
 * columns when the password changes.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using PasswordManager.Services;

namespace PasswordManager.Data.Repositories;

/// <summary>
/// Has only static methods and no fields; each call reaches the database through SqliteDb.mainDb()
/// and reads the data password at the moment it runs.
/// </summary>
public class RecordsRepos
{
    /// <summary>
    /// Returns the live records of one group: rows whose parent_id equals dataGroup.itemId and
    /// whose is_deleted, is_archive and is_draft are all 0. The query has no ORDER BY, so the list
    /// follows whatever order the database returns, and a group with no rows gives an empty list
    /// rather than null.
    /// </summary>
    public static Task<List<DataRecord>> actualRecords(DataGroup dataGroup)
    {
        return Task.Run(async () =>
        {
            try
            {
                // Columns are read by position (0 = id through 11 = item_hash), so adding or
                // moving a column here means changing every index in the initializer below.
                const string sqlStr = "SELECT `id`, `name`, `type`, `parent_id`, `created_at`, `notes`, `version`, `original_id`, `is_deleted`, `is_archive`, `is_draft`, `item_hash` FROM `records` WHERE `parent_id`=@parent_id AND `is_deleted`=@is_deleted AND `is_archive`=@is_archive AND `is_draft`=@is_draft";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@parent_id", dataGroup.itemId.ToString());
                // Flags are compared as the strings "0" and "1", the same form insertItem and
                // updateItem write.
                sqlParams.Add("@is_deleted", "0");
                sqlParams.Add("@is_archive", "0");
                sqlParams.Add("@is_draft", "0");
                List<DataRecord> dataRecords = new List<DataRecord>();
                using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // The three encrypted columns are awaited one after another, so each row
                        // costs three sequential decryptions. created_at holds DateTime ticks, so
                        // a stored 0 becomes DateTime.MinValue. The record gets parentId but not
                        // dataGroup, which insertItem and updateItem read for parent_id.
                        dataRecords.Add(new DataRecord
                        {
                            itemId = dataRow.guidValue(0),
                            itemName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                            recordType = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), DataCenter.dataCenter.dataPassword),
                            parentId = dataRow.guidValue(3),
                            dateTime = new DateTime(dataRow.longValue(4)),
                            recordNotes = await CryptHelper.decryptStringAsync(dataRow.stringValue(5), DataCenter.dataCenter.dataPassword),
                            recordVersion = dataRow.intValue(6),
                            originalId = dataRow.guidValue(7),
                            isDeleted = dataRow.boolValue(8),
                            isArchive = dataRow.boolValue(9),
                            isDraft = dataRow.boolValue(10),
                            itemHash = dataRow.stringValue(11)
                        });
                    }
                }
                return dataRecords;
            }
            catch (Exception ex)
            {
                // Rethrowing inside the Task.Run delegate faults the returned task, so the
                // exception reaches the caller when it awaits.
                throw ex;
            }
        });
    }

    /// <summary>
    /// Returns the archived versions sharing dataRecord.originalId, oldest first by version:
    /// archived versions stored as 3, 1 and 2 come back as 1, 2, 3. Only is_archive = 1 rows match,
    /// so the live copy (is_archive 0) and deleted or draft rows are left out.
    /// </summary>
    internal static Task<List<DataRecord>> historyRecords(DataRecord dataRecord)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlStr = "SELECT `id`, `name`, `type`, `parent_id`, `created_at`, `notes`, `version`, `original_id`, `is_deleted`, `is_archive`, `is_draft`, `item_hash` FROM `records` WHERE `original_id`=@original_id AND `is_deleted`=@is_deleted AND `is_archive`=@is_archive AND `is_draft`=@is_draft ORDER BY `version` ASC";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@original_id", dataRecord.originalId.ToString());
                sqlParams.Add("@is_deleted", "0");
                sqlParams.Add("@is_archive", "1");
                sqlParams.Add("@is_draft", "0");
                List<DataRecord> dataRecords = new List<DataRecord>();
                using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        dataRecords.Add(new DataRecord
                        {
                            itemId = dataRow.guidValue(0),
                            itemName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                            recordType = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), DataCenter.dataCenter.dataPassword),
                            parentId = dataRow.guidValue(3),
                            dateTime = new DateTime(dataRow.longValue(4)),
                            recordNotes = await CryptHelper.decryptStringAsync(dataRow.stringValue(5), DataCenter.dataCenter.dataPassword),
                            recordVersion = dataRow.intValue(6),
                            originalId = dataRow.guidValue(7),
                            isDeleted = dataRow.boolValue(8),
                            isArchive = dataRow.boolValue(9),
                            isDraft = dataRow.boolValue(10),
                            itemHash = dataRow.stringValue(11)
                        });
                    }
                }
                return dataRecords;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
    }

    /// <summary>
    /// Looks a record up by id with no flag filter, so deleted, archived and draft rows are
    /// returned too; null means no row had that id, and only the first row is read.
    /// </summary>
    public static Task<DataRecord?> itemById(Guid recordId)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlStr = "SELECT `id`, `name`, `type`, `parent_id`, `created_at`, `notes`, `version`, `original_id`, `is_deleted`, `is_archive`, `is_draft`, `item_hash` FROM `records` WHERE `id`=@id";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@id", recordId.ToString());
                using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                {
                    if (0 < dataTable.Rows.Count)
                    {
                        DataRow dataRow = dataTable.Rows[0];
                        return new DataRecord
                        {
                            itemId = dataRow.guidValue(0),
                            itemName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                            recordType = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), DataCenter.dataCenter.dataPassword),
                            parentId = dataRow.guidValue(3),
                            dateTime = new DateTime(dataRow.longValue(4)),
                            recordNotes = await CryptHelper.decryptStringAsync(dataRow.stringValue(5), DataCenter.dataCenter.dataPassword),
                            recordVersion = dataRow.intValue(6),
                            originalId = dataRow.guidValue(7),
                            isDeleted = dataRow.boolValue(8),
                            isArchive = dataRow.boolValue(9),
                            isDraft = dataRow.boolValue(10),
                            itemHash = dataRow.stringValue(11)
                        };
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
    }

    /// <summary>
    /// Picks insertItem or updateItem by whether itemById finds the id, even when that row is
    /// deleted or archived. The check decrypts the stored row only to test it for null, and the
    /// lookup and the write are separate database calls with nothing holding them together.
    /// </summary>
    public static async Task<bool> insertOrUpdate(DataRecord dataRecord)
    {
        DataRecord? actualItem = await itemById(dataRecord.itemId);
        if (actualItem is null) return await insertItem(dataRecord);
        return await updateItem(dataRecord);
    }

    /// <summary>
    /// Overwrites every column of the row with the given id from the in-memory record,
    /// re-encrypting name, type and notes with the current data password.
    /// </summary>
    public static Task<bool> updateItem(DataRecord dataRecord)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlStr = "UPDATE `records` SET `name`=@name, `type`=@type, `parent_id`=@parent_id, `created_at`=@created_at, `notes`=@notes, `version`=@version, `original_id`=@original_id, `is_deleted`=@is_deleted, `is_archive`=@is_archive, `is_draft`=@is_draft, `item_hash`=@item_hash WHERE `id`=@id";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@id", dataRecord.itemId.ToString());
                sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataRecord.itemName, DataCenter.dataCenter.dataPassword));
                sqlParams.Add("@type", await CryptHelper.encryptStringAsync(dataRecord.recordType, DataCenter.dataCenter.dataPassword));
                // Time is stored as ticks in text form; readers rebuild it with new
                // DateTime(ticks), which gives DateTimeKind.Unspecified whatever kind was saved.
                sqlParams.Add("@created_at", dataRecord.dateTime.Ticks.ToString());
                // parent_id comes from dataGroup, not from parentId, so a record loaded by the
                // readers above needs its dataGroup set before saving; the ! only silences the
                // compiler, and a null dataGroup throws NullReferenceException, faulting the task.
                sqlParams.Add("@parent_id", dataRecord.dataGroup!.itemId.ToString());
                sqlParams.Add("@notes", await CryptHelper.encryptStringAsync(dataRecord.recordNotes, DataCenter.dataCenter.dataPassword));
                sqlParams.Add("@version", dataRecord.recordVersion.ToString());
                sqlParams.Add("@original_id", dataRecord.originalId.ToString());
                // Booleans go in as "1" or "0"; isArchive = true stores "1", which is what
                // historyRecords matches.
                sqlParams.Add("@is_deleted", dataRecord.isDeleted ? "1" : "0");
                sqlParams.Add("@is_archive", dataRecord.isArchive ? "1" : "0");
                sqlParams.Add("@is_draft", dataRecord.isDraft ? "1" : "0");
                sqlParams.Add("@item_hash", dataRecord.itemHash);
                // The result of executeSqlWithParams is passed on; it is true even when no row
                // matched the id.
                return SqliteDb.mainDb().executeSqlWithParams(sqlStr, sqlParams);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
    }

    /// <summary>
    /// Writes a new row with the same twelve columns and encodings as updateItem, the id taken from
    /// itemId.
    /// </summary>
    public static Task<bool> insertItem(DataRecord dataRecord)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlStr = "INSERT INTO `records` (`id`, `name`, `type`, `parent_id`, `created_at`, `notes`, `version`, `original_id`, `is_deleted`, `is_archive`, `is_draft`, `item_hash`) VALUES (@id, @name, @type, @parent_id, @created_at, @notes, @version, @original_id, @is_deleted, @is_archive, @is_draft, @item_hash)";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@id", dataRecord.itemId.ToString());
                sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataRecord.itemName, DataCenter.dataCenter.dataPassword));
                sqlParams.Add("@type", await CryptHelper.encryptStringAsync(dataRecord.recordType, DataCenter.dataCenter.dataPassword));
                sqlParams.Add("@created_at", dataRecord.dateTime.Ticks.ToString());
                // As in updateItem, the parent comes from dataGroup, which must not be null here.
                sqlParams.Add("@parent_id", dataRecord.dataGroup!.itemId.ToString());
                sqlParams.Add("@notes", await CryptHelper.encryptStringAsync(dataRecord.recordNotes, DataCenter.dataCenter.dataPassword));
                sqlParams.Add("@version", dataRecord.recordVersion.ToString());
                sqlParams.Add("@original_id", dataRecord.originalId.ToString());
                sqlParams.Add("@is_deleted", dataRecord.isDeleted ? "1" : "0");
                sqlParams.Add("@is_archive", dataRecord.isArchive ? "1" : "0");
                sqlParams.Add("@is_draft", dataRecord.isDraft ? "1" : "0");
                sqlParams.Add("@item_hash", dataRecord.itemHash);
                return SqliteDb.mainDb().executeSqlWithParams(sqlStr, sqlParams);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
    }

    /// <summary>
    /// Hard-deletes one records row and returns true whatever the helper reports; this statement
    /// removes nothing from sections or fields, which deleteItemWithChildren does clear.
    /// </summary>
    public static Task<bool> deleteItem(Guid recordId)
    {
        return Task.Run(() =>
        {
            try
            {
                const string sqlStr = "DELETE FROM `records` WHERE `id`=@id";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@id", recordId.ToString());
                SqliteDb.mainDb().executeSqlWithParams(sqlStr, sqlParams);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
    }

    /// <summary>
    /// Unlike deleteItem above, this one passes on the boolean result of the database helper, and
    /// it has no catch block.
    /// </summary>
    public static Task<bool> updateParent(Guid recordId, Guid parentId)
    {
        return Task.Run(() =>
        {
            const string sqlStr = "UPDATE `records` SET `parent_id`=@parent_id WHERE `id`=@id";
            NameValueCollection sqlParams = new NameValueCollection();
            sqlParams.Add("@id", recordId.ToString());
            sqlParams.Add("@parent_id", parentId.ToString());
            return SqliteDb.mainDb().executeSqlWithParams(sqlStr, sqlParams);
        });
    }

    /// <summary>
    /// Builds one UPDATE per id, each with its own parameter collection, and hands the whole list
    /// to executeSqlTransaction so the moves run as one transaction; the returned flag is the
    /// helper's.
    /// </summary>
    public static Task<bool> updateParents(IReadOnlyList<Guid> recordIds, Guid parentId)
    {
        return Task.Run(() =>
        {
            List<SqliteStatement> statements = new List<SqliteStatement>();
            foreach (Guid recordId in recordIds)
            {
                NameValueCollection sqlParams = new NameValueCollection
                {
                    { "@id", recordId.ToString() },
                    { "@parent_id", parentId.ToString() }
                };
                statements.Add(new SqliteStatement("UPDATE `records` SET `parent_id`=@parent_id WHERE `id`=@id", sqlParams));
            }
            return SqliteDb.mainDb().executeSqlTransaction(statements);
        });
    }

    /// <summary>
    /// Soft delete: only is_deleted is set to 1, so the rows stay in the table and itemById and
    /// itemsCount still see them, while actualRecords, historyRecords and itemsActiveCount skip
    /// them.
    /// </summary>
    public static Task<bool> markDeleted(IReadOnlyList<Guid> recordIds)
    {
        return Task.Run(() =>
        {
            List<SqliteStatement> statements = new List<SqliteStatement>();
            foreach (Guid recordId in recordIds)
            {
                NameValueCollection sqlParams = new NameValueCollection
                {
                    { "@id", recordId.ToString() },
                    { "@is_deleted", "1" }
                };
                statements.Add(new SqliteStatement("UPDATE `records` SET `is_deleted`=@is_deleted WHERE `id`=@id", sqlParams));
            }
            return SqliteDb.mainDb().executeSqlTransaction(statements);
        });
    }

    public static Task<bool> deleteItemWithChildren(Guid recordId)
    {
        return Task.Run(() =>
        {
            NameValueCollection sqlParams = new NameValueCollection();
            sqlParams.Add("@record_id", recordId.ToString());
            // The order matters: the fields delete finds its rows through the sections table, so
            // if sections went first the subquery would match nothing and those fields would stay
            // behind; the record row goes last.
            List<string> sqlStatements = new List<string>
            {
                "DELETE FROM `fields` WHERE `parent_id` IN (SELECT `id` FROM `sections` WHERE `record_id`=@record_id)",
                "DELETE FROM `sections` WHERE `record_id`=@record_id",
                "DELETE FROM `records` WHERE `id`=@record_id"
            };
            return SqliteDb.mainDb().executeSqlTransaction(sqlStatements, sqlParams);
        });
    }

    /// <summary>
    /// Counts every row in records, deleted, archived and draft ones included; 0 if the query
    /// returns no row.
    /// </summary>
    public static Task<int> itemsCount()
    {
        return Task.Run(() =>
        {
            try
            {
                const string sqlStr = "SELECT COUNT(`id`) AS `cnt` FROM `records`";
                using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr))
                {
                    if (0 < dataTable.Rows.Count)
                    {
                        return dataTable.Rows[0].intValue(0);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
    }

    /// <summary>
    /// Counts rows with all three flags at 0, the same filter actualRecords uses but across every
    /// group.
    /// </summary>
    public static Task<int> itemsActiveCount()
    {
        return Task.Run(() =>
        {
            try
            {
                const string sqlStr = "SELECT COUNT(`id`) AS `cnt` FROM `records` WHERE `is_deleted`=@is_deleted AND `is_archive`=@is_archive AND `is_draft`=@is_draft";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@is_deleted", "0");
                sqlParams.Add("@is_archive", "0");
                sqlParams.Add("@is_draft", "0");
                using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                {
                    if (0 < dataTable.Rows.Count)
                    {
                        return dataTable.Rows[0].intValue(0);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
    }

    /// <summary>
    /// Re-encrypts name, type and notes of every record from oldPassword to newPassword; the other
    /// columns, item_hash among them, are left as stored.
    /// </summary>
    public static Task<bool> recryptValues(string oldPassword, string newPassword)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlSelect = "SELECT `id`, `name`, `type`, `notes` FROM `records`";
                NameValueCollection sqlSelectParams = new NameValueCollection();
                // The whole table is loaded into the DataTable before any update runs, so the
                // updates below do not change the rows being iterated.
                using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlSelect, sqlSelectParams))
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        Guid itemId = dataRow.guidValue(0);
                        string itemName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), oldPassword);
                        string recordType = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), oldPassword);
                        string recordNotes = await CryptHelper.decryptStringAsync(dataRow.stringValue(3), oldPassword);
                        const string sqlUpdate = "UPDATE `records` SET `name`=@name, `type`=@type, `notes`=@notes WHERE `id`=@id";
                        NameValueCollection saveParams = new NameValueCollection();
                        saveParams.Add("@id", itemId.ToString());
                        saveParams.Add("@name", await CryptHelper.encryptStringAsync(itemName, newPassword));
                        saveParams.Add("@type", await CryptHelper.encryptStringAsync(recordType, newPassword));
                        saveParams.Add("@notes", await CryptHelper.encryptStringAsync(recordNotes, newPassword));
                        // Each row is saved by its own call outside any transaction, so an
                        // exception partway leaves earlier rows under newPassword and later ones
                        // under oldPassword; the helper's result is not checked.
                        SqliteDb.mainDb().executeSqlWithParams(sqlUpdate, saveParams);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
    }
}
