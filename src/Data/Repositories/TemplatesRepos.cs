/*
 * Stores record templates as rows of the SQLite table templates, made of a plain id and a name
 * encrypted with the data password. Sections link to a template through its id, and loading them
 * is left to the section methods, which take the template object as an argument. Each method runs
 * inside Task.Run and returns a task whose exceptions surface when awaited. recryptValues moves
 * every template name from one password to another.
 */
using PasswordManager.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace PasswordManager.Data.Repositories
{
    /// <summary>
    /// Holds only static methods and no state.
    /// </summary>
    public class TemplatesRepos
    {
        /// <summary>
        /// Returns every template, with no filter and no ORDER BY; the list is empty when the table
        /// is. null is passed as the parameter collection because the query has no placeholders.
        /// </summary>
        public static Task<List<DataRecordTemplate>> itemsAll()
        {
            return Task.Run(async () => 
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name` FROM `templates`";
                    List<DataRecordTemplate> dataTemplates = new List<DataRecordTemplate>();
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, null))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            // Only the id and the decrypted name are filled in. No sections are
                            // loaded here.
                            dataTemplates.Add(new DataRecordTemplate()
                            {
                                templateId = dataRow.guidValue(0),
                                templateName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword)
                            });
                        }
                    }

                    return dataTemplates;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            });
        }

        /// <summary>
        /// Resolves to the template with this id, or to null when no row matches; only the first
        /// row is read.
        /// </summary>
        public static Task<DataRecordTemplate?> itemById(Guid itemId)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name` FROM `templates` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", itemId.ToString() }
                    };

                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        if (0 < dataTable.Rows.Count)
                        {
                            DataRow dataRow = dataTable.Rows[0];
                            return new DataRecordTemplate()
                            {
                                templateId = dataRow.guidValue(0),
                                templateName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword)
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
        /// Changes only the name, re-encrypted with the current dataPassword. true means the
        /// statement did not throw, whether or not a row matched the id.
        /// </summary>
        public static Task<bool> updateItem(DataRecordTemplate dataTemplate)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "UPDATE `templates` SET `name`=@name WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", dataTemplate.templateId.ToString() },
                        { "@name", await CryptHelper.encryptStringAsync(dataTemplate.templateName, DataCenter.dataCenter.dataPassword) }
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
        /// templateId must already be set by the caller; no id is generated here.
        /// </summary>
        public static Task<bool> insertItem(DataRecordTemplate dataTemplate)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "INSERT INTO `templates` (`id`, `name`) VALUES (@id, @name)";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", dataTemplate.templateId.ToString() },
                        { "@name", await CryptHelper.encryptStringAsync(dataTemplate.templateName, DataCenter.dataCenter.dataPassword) }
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
        /// Deletes only the templates row. Sections carrying this template_id, and their fields,
        /// are not removed by this method.
        /// </summary>
        public static Task<bool> deleteItem(Guid itemId)
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "DELETE FROM `templates` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", itemId.ToString() }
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
        /// COUNT gives one row even on an empty table, so the 0 fallback covers only an empty
        /// result.
        /// </summary>
        public static Task<int> itemsCount()
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "SELECT COUNT(`id`) AS `cnt` FROM `templates`";
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, null))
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
        /// Decrypts each name with oldPassword and encrypts it with newPassword. Other reads keep
        /// using dataPassword, so they decode these rows only when that value matches the password
        /// the rows are under.
        /// </summary>
        public static Task<bool> recryptValues(string oldPassword, string newPassword)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name` FROM `templates`";
                    NameValueCollection selectParams = new NameValueCollection();
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, selectParams))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            Guid itemId = dataRow.guidValue(0);
                            string templateName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), oldPassword);

                            sqlStr = "UPDATE `templates` SET `name`=@name WHERE `id`=@id";
                            NameValueCollection saveParams = new NameValueCollection
                            {
                                { "@id", itemId.ToString() },
                                { "@name", await CryptHelper.encryptStringAsync(templateName, newPassword) }
                            };

                            // Rows are saved one at a time, so if one row throws, the names
                            // already saved stay under newPassword.
                            SqliteDb.mainDb().executeSqlWithParams(sqlStr, saveParams);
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
}
