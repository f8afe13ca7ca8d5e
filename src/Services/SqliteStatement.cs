using System.Collections.Specialized;

namespace PasswordManager.Services
{
    /// <summary>
    /// One SQL statement and its parameters, for SqliteDb.executeSqlTransaction.
    /// </summary>
    public class SqliteStatement
    {
        public string sql { get; }
        public NameValueCollection parameters { get; }

        public SqliteStatement(string sql, NameValueCollection parameters)
        {
            this.sql = sql;
            this.parameters = parameters;
        }
    }
}
