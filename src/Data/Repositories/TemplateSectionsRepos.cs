/*
 * Stores template sections as rows of the SQLite table template_sections: the name is encrypted
 * with the data password, while id, order and template_id are plain text. A section belongs to a
 * template through template_id. Fields refer back to a section through their parent_id. Each
 * method runs inside Task.Run, and exceptions reach the caller through the awaited task.
 * recryptValues re-encrypts every section name from one password to another.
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
    /// Holds only static methods and keeps no state between calls.
    /// </summary>
    public class TemplateSectionsRepos
    {
        /// <summary>
        /// Returns the sections whose template_id matches the template, or an empty list when there
        /// are none. The order column is read into sectionOrder, but the query has no ORDER BY, so
        /// the list is not sorted by it.
        /// </summary>
        public static Task<List<DataTemplateSection>> itemsAll(DataRecordTemplate dataTemplate)
        {
            return Task.Run(async () => 
            {
                try
                {
                    // order is quoted with backticks because ORDER is an SQL keyword. Without them
                    // the statement would not parse.
                    string sqlStr = "SELECT `id`, `name`, `order` FROM `template_sections` WHERE `template_id`=@template_id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@template_id", dataTemplate.templateId.ToString() }
                    };

                    List<DataTemplateSection> dataSections = new List<DataTemplateSection>();
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            // Each section is given the same dataTemplate object the caller passed
                            // in.
                            dataSections.Add(new DataTemplateSection()
                            {
                                sectionId = dataRow.guidValue(0),
                                sectionName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                                sectionOrder = dataRow.intValue(2),
                                dataTemplate = dataTemplate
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
        /// Looks up by id alone, with no template_id filter. The given template is attached even if
        /// the row belongs to another template. Resolves to null when no row matches.
        /// </summary>
        public static Task<DataTemplateSection?> itemById(DataRecordTemplate dataTemplate, Guid itemId)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name`, `order` FROM `template_sections` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", itemId.ToString() }
                    };

                    using DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams);
                    // Only the first row is turned into a section.
                    if (0 < dataTable.Rows.Count)
                    {
                        DataRow dataRow = dataTable.Rows[0];
                        return new DataTemplateSection()
                        {
                            sectionId = dataRow.guidValue(0),
                            sectionName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                            sectionOrder = dataRow.intValue(2),
                            dataTemplate = dataTemplate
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
        /// Overwrites name, order and template_id, so a section can be moved to another template.
        /// template_id comes from the section's templateId property. true means only that
        /// executeSqlWithParams did not throw; the number of rows changed is not checked.
        /// </summary>
        public static Task<bool> updateItem(DataTemplateSection dataSection)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "UPDATE `template_sections` SET `name`=@name, `order`=@order, `template_id`=@template_id WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", dataSection.sectionId.ToString() },
                        { "@name", await CryptHelper.encryptStringAsync(dataSection.sectionName, DataCenter.dataCenter.dataPassword) },
                        { "@order", dataSection.sectionOrder.ToString() },
                        { "@template_id", dataSection.templateId.ToString() }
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
        /// The caller chooses sectionId. The columns are encoded the same way as in updateItem.
        /// </summary>
        public static Task<bool> insertItem(DataTemplateSection dataSection)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "INSERT INTO `template_sections` (`id`, `name`, `order`, `template_id`) VALUES (@id, @name, @order, @template_id)";
                    NameValueCollection sqlParams = new NameValueCollection
                    {
                        { "@id", dataSection.sectionId.ToString() },
                        { "@name", await CryptHelper.encryptStringAsync(dataSection.sectionName, DataCenter.dataCenter.dataPassword) },
                        { "@order", dataSection.sectionOrder.ToString() },
                        { "@template_id", dataSection.templateId.ToString() }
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
        /// Removes only the section row. Fields whose parent_id points at it are not touched by
        /// this method.
        /// </summary>
        public static Task<bool> deleteItem(Guid itemId)
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "DELETE FROM `template_sections` WHERE `id`=@id";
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
        /// Counts sections across all templates. COUNT gives one row even on an empty table, so the
        /// 0 fallback covers only an empty result.
        /// </summary>
        public static Task<int> itemsCount()
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "SELECT COUNT(`id`) AS `cnt` FROM `template_sections`";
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
        /// name is the only encrypted column in this table, so it is the only one re-encrypted from
        /// oldPassword to newPassword.
        /// </summary>
        public static Task<bool> recryptValues(string oldPassword, string newPassword)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name` FROM `template_sections`";
                    NameValueCollection selectParams = new NameValueCollection();
                    // The rows are loaded in full before any update, so the loop iterates over a
                    // fixed snapshot.
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, selectParams))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            Guid itemId = dataRow.guidValue(0);
                            string sectionName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), oldPassword);

                            sqlStr = "UPDATE `template_sections` SET `name`=@name WHERE `id`=@id";
                            NameValueCollection saveParams = new NameValueCollection
                            {
                                { "@id", itemId.ToString() },
                                { "@name", await CryptHelper.encryptStringAsync(sectionName, newPassword) }
                            };

                            // Each row is saved before the next is processed. A failure part-way
                            // leaves earlier names under newPassword and later ones under
                            // oldPassword.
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
