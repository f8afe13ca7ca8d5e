/*
 * Persists the group tree in the SQLite `groups` table, where each row points to its parent
 * through parent_id and the name is stored encrypted with the DataCenter data password. Top-level
 * groups use the empty Guid as their parent, which is how itemsByGroup lists the root when given
 * null. writeGroupAsync picks insertGroup or updateGroup after checking with itemById.
 * updateParent moves a group without touching its name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;
using PasswordManager.Services;

namespace PasswordManager.Data.Repositories
{
    public class GroupsRepos
    {
        /// <summary>
        /// Returns only the direct children of parentGroup, not deeper descendants. Passing null
        /// queries parent_id equal to the empty Guid's text, 00000000-0000-0000-0000-000000000000.
        /// Each child gets parentGroup as dataParent, so root groups have a null dataParent.
        /// </summary>
        public static Task<List<DataGroup>> itemsByGroup(DataGroup parentGroup)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name` FROM `groups` WHERE `parent_id`=@parent_id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@parent_id", (parentGroup == null) ? Guid.Empty.ToString() : parentGroup.itemId.ToString());
                    List<DataGroup> dataGroups = new List<DataGroup>();
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            dataGroups.Add(new DataGroup()
                            {
                                itemId = dataRow.guidValue(0),
                                itemName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
                                dataParent = parentGroup,
                            });
                        }
                    }
                    return dataGroups;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }

        /// <summary>
        /// Returns the group with this id, or null when none exists. Only id and name are filled
        /// in; dataParent is left unset on the returned group.
        /// </summary>
        public static Task<DataGroup?> itemById(Guid groupId)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name` FROM `groups` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", groupId.ToString());
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        if (0 < dataTable.Rows.Count)
                        {
                            DataRow dataRow = dataTable.Rows[0];
                            return new DataGroup()
                            {
                                itemId = dataRow.guidValue(0),
                                itemName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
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
        /// An id not yet in the table is inserted and an existing one is updated. The insert or
        /// update result is awaited but not passed back to the caller.
        /// </summary>
        public static async Task writeGroupAsync(DataGroup dataGroup)
        {
            DataGroup? dbGroup = await itemById(dataGroup.itemId);
            if (dbGroup == null) await insertGroup(dataGroup);
            else await updateGroup(dataGroup);
        }

        public static Task<Boolean> updateGroup(DataGroup dataGroup)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // parentId is written along with the name, so updating a group also places it
                    // under whatever parentId the object reports.
                    string sqlStr = "UPDATE `groups` SET `name`=@name, `parent_id`=@parent_id WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", dataGroup.itemId.ToString());
                    sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataGroup.itemName, DataCenter.dataCenter.dataPassword));
                    sqlParams.Add("@parent_id", dataGroup.parentId.ToString());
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
        /// Changes only parent_id and leaves the encrypted name alone, so no password is involved.
        /// Unlike the other methods it has no catch block and returns executeSqlWithParams's own
        /// result instead of a fixed true.
        /// </summary>
        public static Task<Boolean> updateParent(Guid groupId, Guid parentId)
        {
            return Task.Run(() =>
            {
                string sqlStr = "UPDATE `groups` SET `parent_id`=@parent_id WHERE `id`=@id";
                NameValueCollection sqlParams = new NameValueCollection()
                                    { { "@id", groupId.ToString() }, { "@parent_id", parentId.ToString() } };
                return SqliteDb.mainDb().executeSqlWithParams(sqlStr, sqlParams);
            });
        }

        public static Task<Boolean> insertGroup(DataGroup dataGroup)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // A group is listed by itemsByGroup(null) only if the parentId written here is
                    // the empty Guid.
                    string sqlStr = "INSERT INTO `groups` (`id`, `name`, `parent_id`) VALUES (@id, @name, @parent_id)";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", dataGroup.itemId.ToString());
                    sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataGroup.itemName, DataCenter.dataCenter.dataPassword));
                    sqlParams.Add("@parent_id", dataGroup.parentId.ToString());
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
        /// Deletes the row with this id and returns true even when no row matched.
        /// </summary>
        public static Task<Boolean> deleteGroup(Guid groupId)
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "DELETE FROM `groups` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", groupId.ToString());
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
        /// Counts every group in the table regardless of its depth in the tree.
        /// </summary>
        public static Task<int> itemsCount()
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "SELECT COUNT(`id`) AS `cnt` FROM `groups`";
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
        /// Loads all ids and names first, then decrypts each name with oldPassword and writes it
        /// back encrypted with newPassword, one UPDATE per group. Parent links are stored in clear
        /// and stay unchanged. A failure midway leaves earlier groups under the new password and
        /// later ones under the old.
        /// </summary>
        public static Task<Boolean> recryptValues(string oldPassword, string newPassword)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `name` FROM `groups`";
                    NameValueCollection sqlParams = new NameValueCollection();
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            Guid itemId = dataRow.guidValue(0);
                            string groupName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), oldPassword);
                            sqlStr = "UPDATE `groups` SET `name`=@name WHERE `id`=@id";
                            NameValueCollection saveParams = new NameValueCollection();
                            saveParams.Add("@id", itemId.ToString());
                            saveParams.Add("@name", await CryptHelper.encryptStringAsync(groupName, newPassword));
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
