/*
 * Wraps one SQLite connection with helpers for plain statements, parameterised commands, blob
 * reads and writes, multi-statement transactions and selects. SetConnection must run first. Each
 * query helper dereferences the connection inside its try block, so calling one earlier ends in
 * the catch path. Each query helper also clears Error on entry. On failure it stores a message in
 * Error and returns false or null, or throws InvalidOperationException wrapping the cause when
 * throwOnError is set. mainDb hands out one shared instance, created on first use.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace PasswordManager.Services
{
    public class SqliteDb
    {
        /// <summary>
        /// Shared instance behind mainDb, created lazily; instances made with the public
        /// constructor hold their own separate connection.
        /// </summary>
        static SqliteDb? _sqliteDb;
        string strDbName;
        string strError;
        SQLiteConnection? sqlConnection;

        public string Error { get { return strError; } }
        /// <summary>
        /// When false, failures are reported only through Error and the return value.
        /// </summary>
        public bool throwOnError { get; set; } = false;

        public SqliteDb() { }

        public static SqliteDb mainDb()
        {
            if (_sqliteDb == null) _sqliteDb = new SqliteDb();
            return _sqliteDb;
        }
        /// <summary>
        /// Closes any current connection first. Then it makes the database's folder the working
        /// directory of the whole process and opens the file. On failure the message lands in
        /// Error.
        /// </summary>
        public void SetConnection(string dbName)
        {
            CloseConnection();
            strDbName = dbName;

            try
            {
                Directory.SetCurrentDirectory(Path.GetDirectoryName(strDbName));
                sqlConnection = new SQLiteConnection("Data Source=" + strDbName + ";Version=3;New=True;Compress=True;");
                sqlConnection!.Open();
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                debugError(strError);
                if (throwOnError) throw new InvalidOperationException("The database could not be opened.", ex);
            }
        }

        /// <summary>
        /// Disposes the connection even if Close throws, then clears every connection pool. A
        /// second call does nothing.
        /// </summary>
        public void CloseConnection()
        {
            if (sqlConnection == null) return;

            try
            {
                sqlConnection.Close();
            }
            finally
            {
                sqlConnection.Dispose();
                sqlConnection = null;
                SQLiteConnection.ClearAllPools();
            }
        }

        /// <summary>
        /// Runs raw SQL text with no parameters. True means no exception occurred, not that any row
        /// changed.
        /// </summary>
        public bool executeSqlString(string sqlStr)
        {
            try
            {
                strError = "";

                using SQLiteCommand sQLiteCommand = sqlConnection!.CreateCommand();
                sQLiteCommand.CommandText = sqlStr;
                debugQuery(sQLiteCommand);
                sQLiteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Error keeps the SQL text after the message so the failing statement can be
                // identified.
                strError = ex.Message + ": " + sqlStr;
                debugError(strError);
                if (throwOnError) throw new InvalidOperationException(strError, ex);
                return false;
            }
            return true;
        }//executeSqlString

        /// <summary>
        /// Binds each collection key as a named string parameter and reads column 0 of every
        /// returned row. The blobs are joined in row order; no rows gives an empty array, and a
        /// failure gives null.
        /// </summary>
        public byte[]? selectBlobWithReader(string sqlStr, System.Collections.Specialized.NameValueCollection sqlParams)
        {
            try
            {
                strError = "";               

                using SQLiteCommand sQLiteCommand = sqlConnection!.CreateCommand();
                sQLiteCommand.CommandText = sqlStr;
                foreach (string key in sqlParams.AllKeys)
                {
                    sQLiteCommand.Parameters.AddWithValue(key, sqlParams[key]);
                }

                debugQuery(sQLiteCommand);

                using SQLiteDataReader sQLiteDataReader = sQLiteCommand.ExecuteReader();
                using MemoryStream ms = new MemoryStream();
                while (sQLiteDataReader.Read())
                {
                    byte[] buffer = readBlobData(sQLiteDataReader);
                    ms.Write(buffer, 0, buffer.Length);
                }

                sQLiteDataReader.Close();

                return ms.ToArray();
            }
            catch (Exception ex)
            {
                strError = ex.Message + ": " + sqlStr;
                debugError(strError);
                if (throwOnError) throw new InvalidOperationException(strError, ex);
                return null;
            }
        }//selectBlobWithReader

        /// <summary>
        /// Unlike executeSqlWithParams, this returns true only when at least one row was affected,
        /// so an UPDATE that matches nothing returns false with an empty Error. The blob is bound
        /// as bytes under blobPraameterName, and the other values are bound as strings.
        /// </summary>
        internal bool updateBlob(string sqlStr, System.Collections.Specialized.NameValueCollection sqlParams, string blobPraameterName, byte[] blobBytes)
        {
            try
            {
                strError = "";
                using SQLiteCommand sQLiteCommand = sqlConnection!.CreateCommand();

                sQLiteCommand.CommandText = sqlStr;
                foreach (string key in sqlParams.AllKeys)
                {
                    sQLiteCommand.Parameters.AddWithValue(key, sqlParams[key]);
                }

                sQLiteCommand.Parameters.AddWithValue(blobPraameterName, blobBytes);
                debugQuery(sQLiteCommand);
                return 0 < sQLiteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                strError = ex.Message + ": " + sqlStr;
                debugError(strError);
                if (throwOnError) throw new InvalidOperationException(strError, ex);
                return false;
            }
        }//updateBlob

        /// <summary>
        /// Copies column 0 of the current row in 2048-byte chunks, advancing the offset until
        /// GetBytes returns 0. A 5000-byte blob reads 2048, 2048 and 904 bytes, then stops.
        /// </summary>
        private byte[] readBlobData(SQLiteDataReader dataReader)
        {
            byte[] buffer = new byte[2048];
            long receivedBytes = 0;
            long startIndex = 0;


            using MemoryStream ms = new MemoryStream();
            while (0 < (receivedBytes = dataReader.GetBytes(0, startIndex, buffer, 0, buffer.Length)))
            {
                ms.Write(buffer, 0, (int)receivedBytes);
                startIndex += receivedBytes;
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Returns true whenever no exception occurs, whatever the affected row count.
        /// </summary>
        public bool executeSqlWithParams(string sqlStr, System.Collections.Specialized.NameValueCollection sqlParams)
        {
            try
            {
                strError = "";
                using SQLiteCommand sQLiteCommand = sqlConnection!.CreateCommand();

                sQLiteCommand.CommandText = sqlStr;
                foreach (string key in sqlParams.AllKeys)
                {
                    sQLiteCommand.Parameters.AddWithValue(key, sqlParams[key]);
                }

                debugQuery(sQLiteCommand);
                sQLiteCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                strError = ex.Message + ": " + sqlStr;
                debugError(strError);
                if (throwOnError) throw new InvalidOperationException(strError, ex);
                return false;
            }
            return true;
        }//executeSqlWithParams

        /// <summary>
        /// Runs all statements in one transaction with the same parameter set bound to each, and
        /// commits only if all of them succeed. Any failure rolls back every earlier statement.
        /// Here Error holds only the exception message, without the SQL.
        /// </summary>
        public bool executeSqlTransaction(System.Collections.Generic.IReadOnlyList<string> sqlStatements, System.Collections.Specialized.NameValueCollection? sqlParams)
        {
            SQLiteTransaction? transaction = null;

            try
            {
                strError = "";
                // BeginTransaction sits inside the try, so a missing connection also lands in the
                // catch, with transaction still null.
                transaction = sqlConnection!.BeginTransaction();

                foreach (string sqlStr in sqlStatements)
                {
                    using SQLiteCommand sQLiteCommand = sqlConnection.CreateCommand();
                    sQLiteCommand.Transaction = transaction;
                    sQLiteCommand.CommandText = sqlStr;

                    if (sqlParams != null)
                    {
                        foreach (string key in sqlParams.AllKeys)
                        {
                            sQLiteCommand.Parameters.AddWithValue(key, sqlParams[key]);
                        }
                    }

                    debugQuery(sQLiteCommand);
                    sQLiteCommand.ExecuteNonQuery();
                }

                transaction.Commit();
            }
            catch (Exception ex)
            {
                // A failing rollback is swallowed so that the original exception is the one
                // reported.
                try
                {
                    if (transaction != null) transaction.Rollback();
                }
                catch
                {
                }

                strError = ex.Message;
                debugError(ex.Message);
                if (throwOnError) throw new InvalidOperationException(ex.Message, ex);
                return false;
            }
            finally
            {
                // Disposed on every path, after either commit or rollback.
                transaction?.Dispose();
            }

            return true;
        }//executeSqlTransaction

        /// <summary>
        /// Same all-or-nothing behaviour, but each SqliteStatement carries its own SQL and optional
        /// parameters.
        /// </summary>
        public bool executeSqlTransaction(System.Collections.Generic.IReadOnlyList<SqliteStatement> sqlStatements)
        {
            SQLiteTransaction? transaction = null;

            try
            {
                strError = "";
                transaction = sqlConnection!.BeginTransaction();

                foreach (SqliteStatement statement in sqlStatements)
                {
                    using SQLiteCommand sQLiteCommand = sqlConnection.CreateCommand();
                    sQLiteCommand.Transaction = transaction;
                    sQLiteCommand.CommandText = statement.sql;

                    if (statement.parameters != null)
                    {
                        foreach (string key in statement.parameters.AllKeys)
                        {
                            sQLiteCommand.Parameters.AddWithValue(key, statement.parameters[key]);
                        }
                    }

                    debugQuery(sQLiteCommand);
                    sQLiteCommand.ExecuteNonQuery();
                }

                transaction.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (transaction != null) transaction.Rollback();
                }
                catch
                {
                }

                strError = ex.Message;
                debugError(strError);
                if (throwOnError) throw new InvalidOperationException(strError, ex);
                return false;
            }
            finally
            {
                transaction?.Dispose();
            }

            return true;
        }//executeSqlTransaction

        /// <summary>
        /// Fills a DataSet and returns its first table; a null sqlParams runs the query unbound. On
        /// failure it returns null, and Error carries the message, the SQL, the stack trace, and
        /// any inner exception's message and trace.
        /// </summary>
        public DataTable executeSqlSelect(string sqlStr, System.Collections.Specialized.NameValueCollection sqlParams = null)
        {
            try
            {
                strError = "";

                using SQLiteCommand sQLiteCommand = sqlConnection!.CreateCommand();
                sQLiteCommand.CommandText = sqlStr;

                if (sqlParams != null)
                {
                    foreach (string key in sqlParams.AllKeys)
                    {
                        sQLiteCommand.Parameters.AddWithValue(key, sqlParams[key]);
                    }
                }

                debugQuery(sQLiteCommand);

                using SQLiteDataAdapter sQLiteDataAdapter = new SQLiteDataAdapter(sQLiteCommand);
                DataSet ds = new DataSet();
                sQLiteDataAdapter.Fill(ds);

                // A command that yields no result set leaves Tables empty, so indexing it fails
                // into the catch path.
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                strError = ex.Message + ": " + sqlStr + "\r\n" + ex.StackTrace;
                if (ex.InnerException != null)
                {
                    strError += ex.InnerException.Message + "\r\n" + ex.InnerException.StackTrace;
                }

                debugError(strError);
                if (throwOnError) throw new InvalidOperationException(strError, ex);
                return null;
            }
        }//executeSqlSelect

        public void debugQuery(SQLiteCommand sQLiteCommand)
        {
        }

        public void debugError(string errorMessage)
        {
        }


    }
}
