/*
 * Keeps attached files in the SQLite `files` table. The file name is stored encrypted as text and
 * the size as plain text. The content is stored as an encrypted blob that is written and read
 * through SqliteDb's blob helpers rather than the ordinary parameter collection.
 * itemDescriptionById returns only name and size, while itemById also loads and decrypts the
 * content. recryptValues moves every stored name and blob from one password to another.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;
using PasswordManager.Services;

namespace PasswordManager.Data.Repositories
{
    public class FilesRepos
    {
        /// <summary>
        /// Returns the name and size without touching the data column. When no row matches, the
        /// result is still a new DataFile whose members keep their default values, not null, so a
        /// null check cannot detect a missing file.
        /// </summary>
        public static Task<DataFile> itemDescriptionById(Guid itemId)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `file_name`, `file_size` FROM `files` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", itemId.ToString());
                    DataFile dataFile = new DataFile();
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        if (0 < dataTable.Rows.Count)
                        {
                            DataRow dataRow = dataTable.Rows[0];
                            dataFile.fileId = itemId;
                            dataFile.fileName = await CryptHelper.decryptStringAsync(dataRow.stringValue(0), DataCenter.dataCenter.dataPassword);
                            dataFile.fileSize = dataRow.longValue(1);
                        }
                    }
                    return dataFile;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }

        public static Task<DataFile> itemById(Guid itemId)
        {
            return Task.Run(async () =>
            {
                try
                {
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", itemId.ToString());

                    string sqlStr = "SELECT `file_name`, `file_size` FROM `files` WHERE `id`=@id";
                    DataFile dataFile = new DataFile();
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams))
                    {
                        if (0 < dataTable.Rows.Count)
                        {
                            DataRow dataRow = dataTable.Rows[0];
                            dataFile.fileId = itemId;
                            dataFile.fileName = await CryptHelper.decryptStringAsync(dataRow.stringValue(0), DataCenter.dataCenter.dataPassword);
                            dataFile.fileSize = dataRow.longValue(1);
                        }
                    }

                    sqlStr = "SELECT `data` FROM `files` WHERE `id`=@id";
                    dataFile.fileBytes = SqliteDb.mainDb().selectBlobWithReader(sqlStr, sqlParams);
                    dataFile.fileBytes = await CryptHelper.decryptBytesAsync(dataFile.fileBytes, DataCenter.dataCenter.dataPassword);
                    return dataFile;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }

        public static Task<Boolean> insertItem(DataFile dataFile)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "INSERT INTO `files` (`id`, `data`, `file_name`, `file_size`) " +
                        "VALUES (@id, @data, @file_name, @file_size)";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", dataFile.fileId.ToString());
                    sqlParams.Add("@file_name", await CryptHelper.encryptStringAsync(dataFile.fileName, DataCenter.dataCenter.dataPassword));
                    sqlParams.Add("@file_size", dataFile.fileSize.ToString());
                    Byte[] cryptBuffer = await CryptHelper.encryptBytesAsync(dataFile.fileBytes, DataCenter.dataCenter.dataPassword);
                    SqliteDb.mainDb().updateBlob(sqlStr, sqlParams, "@data", cryptBuffer);
                    return true;
                }
                catch (Exception e)
                {
                    throw e;
                }
            });
        }

        /// <summary>
        /// Returns true even when nothing was deleted.
        /// </summary>
        public static Task<Boolean> deleteItem(Guid fileId)
        {
            return Task.Run(() =>
            {
                try
                {
                    string sqlStr = "DELETE FROM `files` WHERE `id`=@id";
                    NameValueCollection sqlParams = new NameValueCollection();
                    sqlParams.Add("@id", fileId.ToString());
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
        /// The first query selects only id and file name, so each file's content is read one at a
        /// time inside the loop rather than all together.
        /// </summary>
        public static Task<Boolean> recryptValues(string oldPassword, string newPassword)
        {
            return Task.Run(async () =>
            {
                try
                {
                    string sqlStr = "SELECT `id`, `file_name` FROM `files`";
                    using (DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, new NameValueCollection()))
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            Guid itemId = dataRow.guidValue(0);
                            string fileName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), oldPassword);

                            // Each file is rewritten in two steps, name first and then content. If
                            // decrypting the content fails, that file's name already uses
                            // newPassword while its blob still uses oldPassword.
                            sqlStr = "UPDATE `files` SET `file_name`=@file_name WHERE `id`=@id";
                            NameValueCollection saveParams = new NameValueCollection();
                            saveParams.Add("@id", itemId.ToString());
                            saveParams.Add("@file_name", await CryptHelper.encryptStringAsync(fileName, newPassword));
                            SqliteDb.mainDb().executeSqlWithParams(sqlStr, saveParams);

                            sqlStr = "SELECT `data` FROM `files` WHERE `id`=@id";
                            saveParams = new NameValueCollection();
                            saveParams.Add("@id", itemId.ToString());
                            Byte[] buffer = SqliteDb.mainDb().selectBlobWithReader(sqlStr, saveParams);
                            buffer = await CryptHelper.decryptBytesAsync(buffer, oldPassword);
                            buffer = await CryptHelper.encryptBytesAsync(buffer, newPassword);
                            // saveParams still holds only @id, which is all the blob update needs
                            // alongside the @data buffer handed to updateBlob.
                            sqlStr = "UPDATE `files` SET `data`=@data WHERE `id`=@id";
                            SqliteDb.mainDb().updateBlob(sqlStr, saveParams, "@data", buffer);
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
