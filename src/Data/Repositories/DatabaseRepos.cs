/*
 * Verifies and sets the master password through the info row whose var is db_owner. That row's val
 * holds a fixed marker string encrypted with the user's password. checkDatabase asks CryptHelper
 * whether the stored value matches the marker under a given password, and setDatabasePassword
 * rewrites it under a new one.
 */
using PasswordManager.Services;
using System.Collections.Specialized;
using System.Data;

namespace PasswordManager.Data.Repositories
{
	public class DatabaseRepos
	{
		public static Task<bool> checkDatabase(string userPassword)
		{
			return Task.Run(
				async () =>
				{
					try
					{
						string sqlStr = $"SELECT `val` FROM `info` WHERE `var`=@var";
						NameValueCollection sqlParams = new NameValueCollection();
						sqlParams.Add("@var", "db_owner");

						using ( DataTable? dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams) )
						{
							// A missing table or missing db_owner row counts as a wrong password.
							if ( dataTable != null && 0 < dataTable.Rows.Count )
							{
								return await CryptHelper.encryptedStringMatchesAsync(dataTable.Rows[0].stringValue(0), "password_manager", userPassword);
							}
						}
						return false;
					}
					catch ( Exception exception )
					{
						throw exception;
					}
				}
			);
		}

		public static Task<bool> setDatabasePassword(string userPassword)
		{
			return Task.Run(
				async () =>
				{
					try
					{
						// An UPDATE only; when no db_owner row exists nothing is written, yet the
						// method still returns true.
						string sqlStr = $"UPDATE `info` SET `val`=@val WHERE `var`=@var";
						NameValueCollection sqlParams = new NameValueCollection();
						sqlParams.Add("@var", "db_owner");
						sqlParams.Add("@val", await CryptHelper.encryptStringAsync("password_manager", userPassword));

						SqliteDb.mainDb().executeSqlWithParams(sqlStr, sqlParams);
						return true;
					}
					catch ( Exception exception )
					{
						throw exception;
					}
				}
			);
		}
	}
}
