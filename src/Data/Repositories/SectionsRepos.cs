/*
 * Stores and loads the named sections of a record in the SQLite `sections` table, linked to their
 * record through record_id. Only the section name is encrypted, with
 * DataCenter.dataCenter.dataPassword, while id, order and record_id are plain text. The readers
 * attach the DataRecord passed in to each DataSection they build, and insertOrUpdate uses itemById
 * to choose between insertItem and updateItem. recryptValues rewrites every name when the data
 * password changes.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using PasswordManager.Services;

namespace PasswordManager.Data.Repositories;

public class SectionsRepos
{
    /// <summary>
    /// Returns all sections whose record_id equals dataRecord.itemId, each pointing back at
    /// dataRecord. There is no ORDER BY, so callers wanting display order must sort by sectionOrder
    /// themselves.
    /// </summary>
    public static Task<List<DataSection>> itemsAll(DataRecord dataRecord)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlStr = "SELECT `id`, `name`, `order` FROM `sections` WHERE `record_id`=@record_id";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@record_id", dataRecord.itemId.ToString());
                List<DataSection> dataSections = new List<DataSection>();
                using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // Columns map by position: 0 id, 1 encrypted name, 2 order.
                        dataSections.Add(new DataSection
                        {
                            sectionId = dataRow.guidValue(0),
                            sectionName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                            sectionOrder = dataRow.intValue(2),
                            dataRecord = dataRecord
                        });
                    }
                }
                return dataSections;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
    }

    /// <summary>
    /// Filters on id only; dataRecord is not part of the query and is just attached to the result,
    /// so a section belonging to another record would come back tied to the record passed in. Null
    /// means no row matched.
    /// </summary>
    public static Task<DataSection?> itemById(DataRecord dataRecord, Guid itemId)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlStr = "SELECT `id`, `name`, `order` FROM `sections` WHERE `id`=@id";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@id", itemId.ToString());
                using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                {
                    if (0 < dataTable.Rows.Count)
                    {
                        DataRow dataRow = dataTable.Rows[0];
                        return new DataSection
                        {
                            sectionId = dataRow.guidValue(0),
                            sectionName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                            sectionOrder = dataRow.intValue(2),
                            dataRecord = dataRecord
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
    /// Rewrites name, order and record_id for the given id and returns true without looking at the
    /// helper's result.
    /// </summary>
    public static Task<bool> updateItem(DataSection dataSection)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlStr = "UPDATE `sections` SET `name`=@name, `order`=@order, `record_id`=@record_id WHERE `id`=@id";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@id", dataSection.sectionId.ToString());
                sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataSection.sectionName, DataCenter.dataCenter.dataPassword));
                sqlParams.Add("@order", dataSection.sectionOrder.ToString());
                // record_id comes from dataSection.recordId, not from dataSection.dataRecord,
                // which insertOrUpdate uses.
                sqlParams.Add("@record_id", dataSection.recordId.ToString());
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
    /// Inserts when itemById finds no row with sectionId, otherwise updates. The dataRecord handed
    /// to itemById only ends up on the lookup result, which is tested for null and dropped.
    /// </summary>
    public static async Task<bool> insertOrUpdate(DataSection dataSection)
    {
        DataSection? existingSection = await itemById(dataSection.dataRecord!, dataSection.sectionId);
        if (existingSection is null) return await insertItem(dataSection);
        return await updateItem(dataSection);
    }

    /// <summary>
    /// Adds a new sections row with the same encodings as updateItem; it returns true once the
    /// helper call ends without throwing.
    /// </summary>
    public static Task<bool> insertItem(DataSection dataSection)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlStr = "INSERT INTO `sections` (`id`, `name`, `order`, `record_id`) VALUES (@id, @name, @order, @record_id)";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@id", dataSection.sectionId.ToString());
                sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataSection.sectionName, DataCenter.dataCenter.dataPassword));
                sqlParams.Add("@order", dataSection.sectionOrder.ToString());
                sqlParams.Add("@record_id", dataSection.recordId.ToString());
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
    /// Removes one section row and returns true regardless of the helper's result; this statement
    /// leaves fields whose parent_id is this section in place.
    /// </summary>
    public static Task<bool> deleteItem(Guid itemId)
    {
        return Task.Run(() =>
        {
            try
            {
                const string sqlStr = "DELETE FROM `sections` WHERE `id`=@id";
                NameValueCollection sqlParams = new NameValueCollection();
                sqlParams.Add("@id", itemId.ToString());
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
    /// Counts all section rows across every record; 0 when no row comes back.
    /// </summary>
    public static Task<int> itemsCount()
    {
        return Task.Run(() =>
        {
            try
            {
                const string sqlStr = "SELECT COUNT(`id`) AS `cnt` FROM `sections`";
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
    /// Re-encrypts every section name from oldPassword to newPassword, one update call per row with
    /// no transaction, so an exception midway leaves names under both passwords.
    /// </summary>
    public static Task<bool> recryptValues(string oldPassword, string newPassword)
    {
        return Task.Run(async () =>
        {
            try
            {
                const string sqlSelect = "SELECT `id`, `name` FROM `sections`";
                NameValueCollection sqlSelectParams = new NameValueCollection();
                using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlSelect, sqlSelectParams))
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        Guid itemId = dataRow.guidValue(0);
                        string itemName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), oldPassword);
                        const string sqlUpdate = "UPDATE `sections` SET `name`=@name WHERE `id`=@id";
                        NameValueCollection saveParams = new NameValueCollection();
                        saveParams.Add("@id", itemId.ToString());
                        saveParams.Add("@name", await CryptHelper.encryptStringAsync(itemName, newPassword));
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
