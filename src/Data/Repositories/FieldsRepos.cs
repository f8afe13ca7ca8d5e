/*
 * Stores and loads the fields of a section in the SQLite `fields` table. Each field's name and
 * value are encrypted with the DataCenter data password before writing and decrypted after
 * reading. Every method runs its work inside Task.Run, so any exception reaches the caller when
 * the returned task is awaited. insertOrUpdate chooses between insertItem and updateItem by first
 * looking the field up with itemById. recryptValues takes both the old and new passwords as
 * arguments instead of reading DataCenter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using PasswordManager.Services;

namespace PasswordManager.Data.Repositories
{
    /// <summary>
    /// All members are static and fetch the database through SqliteDb.mainDb() on each call, so the
    /// class keeps no state. Guids are bound as their ToString() text both in lookups and in
    /// writes, which keeps stored ids and query parameters in the same format.
    /// </summary>
    public class FieldsRepos
    {
        /// <summary>
        /// Loads every field whose parent_id equals the section's id. A section with no fields
        /// yields an empty list, not null. Rows are decrypted one after another, awaiting both
        /// decrypt calls before the next row is read.
        /// </summary>
        public static Task<List<DataField>> itemsBySection(DataSection dataSection)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name`, `value`, `type`, `template_id`, `is_required` " +
                        "FROM `fields` WHERE `parent_id`=@parent_id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@parent_id", dataSection.sectionId.ToString());
                    List<DataField> dataFields = new List<DataField>();
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            // Name and value are kept encrypted in the table and decrypted here
                            // with the current data password, while type, template id and the
                            // required flag are stored as plain values. The passed section object
                            // is attached to every field, so callers can walk back to it.
                            dataFields.Add(new DataField()
                            {
                                fieldId = dataRow.guidValue(0),
                                fieldName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                                fieldValue = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), DataCenter.dataCenter.dataPassword),
                                fieldType = dataRow.stringValue(3),
                                templateFieldId = dataRow.guidValue(4),
                                isRequired = dataRow.boolValue(5),
                                dataSection = dataSection,
                            });
                        }
                    }
                    return dataFields;
                }
                catch (Exception e)
                {
                    // Rethrows the caught exception, which faults the returned task so the caller
                    // sees it on await.
                    throw e;
                }
            });
        }

        /// <summary>
        /// Looks up a single field by its id alone. The section argument plays no part in the query
        /// and is only attached to the result, so a field stored under another section still comes
        /// back carrying this section.
        /// </summary>
        public static Task<DataField> itemById(DataSection dataSection, Guid fieldId)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name`, `value`, `type`, `template_id`, `is_required` " +
                        "FROM `fields` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", fieldId.ToString());
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        // When no row matches, control falls through to return null, which is the
                        // signal insertOrUpdate uses to choose an insert.
                        if (0 < dataTable.Rows.Count)
                        {
                            DataRow dataRow = dataTable.Rows[0];
                            return new DataField()
                            {
                                fieldId = dataRow.guidValue(0),
                                fieldName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                                fieldValue = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), DataCenter.dataCenter.dataPassword),
                                fieldType = dataRow.stringValue(3),
                                templateFieldId = dataRow.guidValue(4),
                                isRequired = dataRow.boolValue(5),
                                dataSection = dataSection,
                            };
                        }
                    }
                    return null;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }

        /// <summary>
        /// Saves a field after asking itemById whether its id already exists. For example, a
        /// freshly generated Guid finds no row, so insertItem runs, while a previously saved id
        /// finds its row, so updateItem overwrites every column. The lookup decrypts the stored
        /// name and value before the write happens.
        /// </summary>
        public static async Task<Boolean> insertOrUpdate(DataField dataField)
        {
            DataField? dbField = await itemById(dataField.dataSection, dataField.fieldId);
            if (dbField == null) return await insertItem(dataField);
            return await updateItem(dataField);
        }

        public static Task<Boolean> updateItem(DataField dataField)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // Rewrites every column of the row, including parent_id taken from
                    // dataField.sectionId, so saving a field whose section changed moves it there.
                    // An id with no row changes nothing, yet the method still returns true.
                    string sqlStr = "UPDATE `fields` SET `name`=@name, `value`=@value, `parent_id`=@parent_id, " +
                        "`type`=@type, `template_id`=@template_id, `is_required`=@is_required WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", dataField.fieldId.ToString());

                    sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataField.fieldName, DataCenter.dataCenter.dataPassword));
                    sqlParams.Add("@value", await CryptHelper.encryptStringAsync(dataField.fieldValue, DataCenter.dataCenter.dataPassword));
                    sqlParams.Add("@parent_id", dataField.sectionId.ToString());
                    sqlParams.Add("@type", dataField.fieldType);
                    sqlParams.Add("@template_id", dataField.templateFieldId.ToString());
                    // The flag is written as the text 1 or 0 and read back through boolValue.
                    sqlParams.Add("@is_required", dataField.isRequired ? "1" : "0");
                    SqliteDb.mainDb().executeSqlWithParams(sqlStr, sqlParams);
                    return true;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }

        public static Task<Boolean> insertItem(DataField dataField)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // Uses the same column encoding as updateItem: encrypted name and value, Guid
                    // text for id, parent and template, and 1 or 0 for the flag. itemsBySection
                    // and itemById decode inserted and updated rows the same way, so the two
                    // writers must stay aligned.
                    string sqlStr = "INSERT INTO `fields` (`id`, `name`, `value`, `parent_id`, " +
                        "`type`, `template_id`, `is_required`) " +
                        "VALUES (@id, @name, @value, @parent_id, @type, @template_id, @is_required)";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", dataField.fieldId.ToString());
                    sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataField.fieldName, DataCenter.dataCenter.dataPassword));
                    sqlParams.Add("@value", await CryptHelper.encryptStringAsync(dataField.fieldValue, DataCenter.dataCenter.dataPassword));
                    sqlParams.Add("@parent_id", dataField.sectionId.ToString());
                    sqlParams.Add("@type", dataField.fieldType);
                    sqlParams.Add("@template_id", dataField.templateFieldId.ToString());
                    sqlParams.Add("@is_required", dataField.isRequired ? "1" : "0");
                    SqliteDb.mainDb().executeSqlWithParams(sqlStr, sqlParams);
                    return true;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }

        /// <summary>
        /// Removes the row with this id and returns true whether or not such a row existed.
        /// </summary>
        public static Task<Boolean> deleteItem(Guid fieldId)
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "DELETE FROM `fields` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", fieldId.ToString());
                    SqliteDb.mainDb().executeSqlWithParams(sqlStr, sqlParams);
                    return true;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }

        /// <summary>
        /// Counts rows across the whole table, not per section. An aggregate query without grouping
        /// yields one row, so the zero fallback is reached only if the result table comes back
        /// empty.
        /// </summary>
        public static Task<int> itemsCount()
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "SELECT COUNT(`id`) AS `cnt` FROM `fields`";
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, null))
                    {
                        if (0 < dataTable.Rows.Count)
                        {
                            return dataTable.Rows[0].intValue(0);
                        }
                    }
                    return 0;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }

        /// <summary>
        /// Reads the id, name and value of every field into one DataTable first. Then, for each
        /// row, it decrypts with oldPassword and writes the values back encrypted with newPassword,
        /// one UPDATE per row. If a row fails partway, rows already processed stay under
        /// newPassword and the rest under oldPassword.
        /// </summary>
        public static Task<Boolean> recryptValues(string oldPassword, string newPassword)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name`, `value`  FROM `fields`";
                    NameValueCollection sqlParams = new NameValueCollection();
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            Guid itemId = dataRow.guidValue(0);
                            string fieldName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), oldPassword);
                            string fieldValue = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), oldPassword);
                            // Only name and value are re-encrypted, since parent, type, template
                            // and flag columns are stored in clear and stay as they are.
                            sqlStr = "UPDATE `fields` SET `name`=@name, `value`=@value WHERE `id`=@id";
                            NameValueCollection saveParams = new NameValueCollection();
                            saveParams.Add("@id", itemId.ToString());
                            saveParams.Add("@name", await CryptHelper.encryptStringAsync(fieldName, newPassword));
                            saveParams.Add("@value", await CryptHelper.encryptStringAsync(fieldValue, newPassword));
                            SqliteDb.mainDb().executeSqlWithParams(sqlStr, saveParams);
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }
    }
}
