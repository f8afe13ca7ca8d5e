/*
 * Stores template fields as rows of the SQLite table template_fields: name, type, enums and
 * description are encrypted with the data password on write and decrypted on read, while id,
 * parent_id and is_required are stored as plain text. A field belongs to a section through
 * parent_id, which holds the section's sectionId. Every method does its database and crypto work
 * inside Task.Run and hands back a task, so callers await it and any exception surfaces when they
 * do. recryptValues is the one method that takes passwords as arguments. It moves every row from
 * one password to another, while the other methods always read DataCenter.dataCenter.dataPassword
 * at call time.
 */
using PasswordManager.Services;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Threading.Tasks;

namespace PasswordManager.Data.Repositories
{
    /// <summary>
    /// Holds only static methods and no state. Each call fetches SqliteDb.mainDb() afresh.
    /// </summary>
    public class TemplateFieldsRepos
    {
        /// <summary>
        /// Returns the fields whose parent_id equals the section's sectionId, or an empty list when
        /// there are none. There is no ORDER BY, so rows come in whatever order SQLite yields. The
        /// four decryptions per row are awaited one after another, so 3 fields cost 12 sequential
        /// decrypt calls.
        /// </summary>
        public static Task<List<DataTemplateField>> readFields(DataTemplateSection dataSection)
        {
            return Task.Run(async () => 
            {
                try
                {
                    // The column order here fixes the indexes 0 to 5 read from each row below, so
                    // changing one means changing the other.
                    string sqlStr = "SELECT `id`, `name`, `type`, `enums`, `description`, `is_required` FROM `template_fields` WHERE `parent_id`=@parent_id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@parent_id", dataSection.sectionId.ToString() }
                    };

                    List<DataTemplateField> dataFields = new List<DataTemplateField>();
                    // The using block disposes the DataTable once every row has been turned into a
                    // DataTemplateField.
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            // Every returned field points to the same dataSection object the
                            // caller passed in. The section is not reloaded from the database.
                            dataFields.Add(new DataTemplateField()
                            {
                                fieldId = dataRow.guidValue(0),
                                fieldName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                                fieldType = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), DataCenter.dataCenter.dataPassword),
                                dataSection = dataSection,
                                fieldEnums = await CryptHelper.decryptStringAsync(dataRow.stringValue(3), DataCenter.dataCenter.dataPassword),
                                fieldDescription = await CryptHelper.decryptStringAsync(dataRow.stringValue(4), DataCenter.dataCenter.dataPassword),
                                isRequired = dataRow.boolValue(5)
                            });
                        }
                    }

                    return dataFields;
                }
                catch (Exception ex)
                {
                    // The exception is rethrown inside the task, so the task faults and the caller
                    // sees the error when it awaits.
                    throw ex;
                }
            });
        }

        /// <summary>
        /// Looks the field up by id alone; the dataSection argument plays no part in the query. It
        /// is attached to the result as given, even if the stored parent_id names a different
        /// section. Resolves to null when no row has that id.
        /// </summary>
        public static Task<DataTemplateField?> readField(DataTemplateSection dataSection, Guid fieldId)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name`, `type`, `enums`, `description`, `is_required` FROM `template_fields` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", fieldId.ToString() }
                    };

                    DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams);
                    // Only the first returned row is used.
                    if (0 < dataTable.Rows.Count)
                    {
                        DataRow dataRow = dataTable.Rows[0];
                        return new DataTemplateField()
                        {
                            fieldId = dataRow.guidValue(0),
                            fieldName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                            fieldType = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), DataCenter.dataCenter.dataPassword),
                            dataSection = dataSection,
                            fieldEnums = await CryptHelper.decryptStringAsync(dataRow.stringValue(3), DataCenter.dataCenter.dataPassword),
                            fieldDescription = await CryptHelper.decryptStringAsync(dataRow.stringValue(4), DataCenter.dataCenter.dataPassword),
                            isRequired = dataRow.boolValue(5)
                        };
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
        /// Rewrites every column of the row, including parent_id, so it can also move a field to
        /// another section. The text columns are encrypted afresh with the current dataPassword.
        /// The result of executeSqlWithParams is not inspected, so true means only that no
        /// exception was raised, even when no row has that id.
        /// </summary>
        public static Task<bool> updateField(DataTemplateField dataField)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "UPDATE `template_fields` SET `name`=@name, `parent_id`=@parent_id, `type`=@type, `enums`=@enums, `description`=@description, `is_required`=@is_required WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", dataField.fieldId.ToString() },
                        { "@name", await CryptHelper.encryptStringAsync(dataField.fieldName, DataCenter.dataCenter.dataPassword) },
                        { "@parent_id", dataField.sectionId.ToString() },
                        { "@type", await CryptHelper.encryptStringAsync(dataField.fieldType, DataCenter.dataCenter.dataPassword) },
                        { "@enums", await CryptHelper.encryptStringAsync(dataField.fieldEnums, DataCenter.dataCenter.dataPassword) },
                        { "@description", await CryptHelper.encryptStringAsync(dataField.fieldDescription, DataCenter.dataCenter.dataPassword) },
                        { "@is_required", dataField.isRequired ? "1" : "0" }
                    };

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
        /// The caller supplies fieldId; no id is generated here. The values are encoded the same
        /// way as in updateField, so rows from either method read back alike.
        /// </summary>
        public static Task<bool> insertField(DataTemplateField dataField)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "INSERT INTO `template_fields` (`id`, `name`, `parent_id`, `type`, `enums`, `description`, `is_required`) VALUES (@id, @name, @parent_id, @type, @enums, @description, @is_required)";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", dataField.fieldId.ToString() },
                        { "@name", await CryptHelper.encryptStringAsync(dataField.fieldName, DataCenter.dataCenter.dataPassword) },
                        { "@parent_id", dataField.sectionId.ToString() },
                        { "@type", await CryptHelper.encryptStringAsync(dataField.fieldType, DataCenter.dataCenter.dataPassword) },
                        { "@enums", await CryptHelper.encryptStringAsync(dataField.fieldEnums, DataCenter.dataCenter.dataPassword) },
                        { "@description", await CryptHelper.encryptStringAsync(dataField.fieldDescription, DataCenter.dataCenter.dataPassword) },
                        { "@is_required", dataField.isRequired ? "1" : "0" }
                    };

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
        /// Deletes only the row with this id. It needs no password, so unlike the others this
        /// lambda is not async.
        /// </summary>
        public static Task<bool> deleteField(Guid fieldId)
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "DELETE FROM `template_fields` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", fieldId.ToString() }
                    };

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
        /// Counts fields across all sections. COUNT returns a single row even for an empty table,
        /// giving 0, so the fallback below covers only a result with no rows.
        /// </summary>
        public static Task<int> itemsCount()
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "SELECT COUNT(`id`) AS `cnt` FROM `template_fields`";
                    DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, null);
                    if (0 < dataTable.Rows.Count)
                    {
                        return dataTable.Rows[0].intValue(0);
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
        /// Decrypts the four text columns of every row with oldPassword, then encrypts them with
        /// newPassword and writes them back. id, parent_id and is_required are left alone because
        /// they are stored plain. It does not use dataPassword at all.
        /// </summary>
        public static Task<bool> recryptValues(string oldPassword, string newPassword)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name`, `type`, `enums`, `description` FROM `template_fields`";
                    NameValueCollection selectParams = new NameValueCollection();
                    // The whole table is read before any update runs, so writes made inside the
                    // loop do not change the rows being iterated.
                    DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, selectParams);
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        Guid itemId = dataRow.guidValue(0);
                        string fieldName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), oldPassword);
                        string fieldType = await CryptHelper.decryptStringAsync(dataRow.stringValue(2), oldPassword);
                        string fieldEnums = await CryptHelper.decryptStringAsync(dataRow.stringValue(3), oldPassword);
                        string fieldDescription = await CryptHelper.decryptStringAsync(dataRow.stringValue(4), oldPassword);

                        sqlStr = "UPDATE `template_fields` SET `name`=@name, `type`=@type, `enums`=@enums, `description`=@description WHERE `id`=@id";
                        NameValueCollection saveParams = new NameValueCollection
                        {
                            { "@id", itemId.ToString() },
                            { "@name", await CryptHelper.encryptStringAsync(fieldName, newPassword) },
                            { "@type", await CryptHelper.encryptStringAsync(fieldType, newPassword) },
                            { "@enums", await CryptHelper.encryptStringAsync(fieldEnums, newPassword) },
                            { "@description", await CryptHelper.encryptStringAsync(fieldDescription, newPassword) }
                        };

                        // Each row is written before the next is decrypted. If a later row throws,
                        // the rows already written stay under newPassword and the remaining ones
                        // under oldPassword.
                        SqliteDb.mainDb().executeSqlWithParams(sqlStr, saveParams);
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
}
