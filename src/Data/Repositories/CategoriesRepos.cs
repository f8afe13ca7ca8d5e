/*
 * Reads and writes top-level groups, called categories, in the groups table. These are the rows
 * whose parent_id holds the text of Guid.Empty. Names are stored encrypted with
 * DataCenter.dataCenter.dataPassword and decrypted on read. Each method runs its query on the
 * thread pool through Task.Run, and any exception faults the returned task and surfaces at the
 * caller's await. insertOrUpdate picks insert or update by first looking the id up with itemById.
 */
using PasswordManager.Services;
using System.Collections.Specialized;
using System.Data;

namespace PasswordManager.Data.Repositories
{
	public class CategoriesRepos
	{
		/// <summary>
		/// Takes no group argument; it always returns the categories, each with isSelected false,
		/// in the order the query yields them.
		/// </summary>
		public static Task<List<DataCategory>> itemsByGroup()
		{
			return Task.Run(
				async () =>
				{
					try
					{
						string sqlStr = $"SELECT `id`, `name` FROM `groups` WHERE `parent_id`=@parent_id";
						NameValueCollection sqlParams = new NameValueCollection();
						sqlParams.Add("@parent_id", Guid.Empty.ToString());

						List<DataCategory> dataCategories = new List<DataCategory>();
						using ( DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams) )
						{
							foreach ( DataRow dataRow in dataTable.Rows )
							{
								dataCategories.Add(
									new DataCategory()
									{
										itemId = dataRow.guidValue(0),
										itemName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
										isSelected = false
									}
								);
							}
						}
						return dataCategories;
					}
					catch ( Exception exception )
					{
						throw exception;
					}
				}
			);
		}

		/// <summary>
		/// Filters only by id, not by parent, so a nested group's id also returns a result. Only
		/// the first row is used, and null comes back when none match.
		/// </summary>
		public static Task<DataCategory?> itemById(Guid groupId)
		{
			return Task.Run(
				async () =>
				{
					try
					{
						string sqlStr = $"SELECT `id`, `name` FROM `groups` WHERE `id`=@id";
						NameValueCollection sqlParams = new NameValueCollection();
						sqlParams.Add("@id", groupId.ToString());

						using ( DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams) )
						{
							if ( 0 < dataTable.Rows.Count )
							{
								DataRow dataRow = dataTable.Rows[0];
								return new DataCategory()
								{
									itemId = dataRow.guidValue(0),
									itemName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), DataCenter.dataCenter.dataPassword),
									isSelected = false
								};
							}
						}
						return null;
					}
					catch ( Exception exception )
					{
						throw exception;
					}
				}
			);
		}

		/// <summary>
		/// E.g. an unknown id goes to insertItem and a known one to updateItem. The lookup and the
		/// write are separate statements.
		/// </summary>
		public static async Task<bool> insertOrUpdate(DataCategory dataCategory)
		{
			DataCategory? groupById = await itemById(dataCategory.itemId);
			if ( groupById == null )
			{
				return await insertItem(dataCategory);
			}
			return await updateItem(dataCategory);
		}

		public static Task<bool> updateItem(DataCategory dataCategory)
		{
			return Task.Run(
				async () =>
				{
					try
					{
						// Rewrites parent_id to Guid.Empty, so updating any group with this id
						// makes it a top-level category.
						string sqlStr = $"UPDATE `groups` SET `name`=@name, `parent_id`=@parent_id WHERE `id`=@id";
						NameValueCollection sqlParams = new NameValueCollection();
						sqlParams.Add("@id", dataCategory.itemId.ToString());
						sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataCategory.itemName, DataCenter.dataCenter.dataPassword));
						sqlParams.Add("@parent_id", Guid.Empty.ToString());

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

		public static Task<bool> insertItem(DataCategory dataGroup)
		{
			return Task.Run(
				async () =>
				{
					try
					{
						string sqlStr = $"INSERT INTO `groups` (`id`, `name`, `parent_id`) VALUES (@id, @name, @parent_id)";
						NameValueCollection sqlParams = new NameValueCollection();
						sqlParams.Add("@id", dataGroup.itemId.ToString());
						sqlParams.Add("@name", await CryptHelper.encryptStringAsync(dataGroup.itemName, DataCenter.dataCenter.dataPassword));
						sqlParams.Add("@parent_id", Guid.Empty.ToString());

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

		/// <summary>
		/// Deletes only the row with that id; this statement does not touch groups that have it as
		/// parent.
		/// </summary>
		public static Task<bool> deleteItem(Guid categoryId)
		{
			return Task.Run(
				() =>
				{
					try
					{
						string sqlStr = $"DELETE FROM `groups` WHERE `id`=@id";
						NameValueCollection sqlParams = new NameValueCollection();
						sqlParams.Add("@id", categoryId.ToString());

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

		/// <summary>
		/// Counts only categories; returns 0 when the query yields no row.
		/// </summary>
		public static Task<int> itemsCount()
		{
			return Task.Run(
				() =>
				{
					try
					{
						string sqlStr = $"SELECT COUNT(`id`) AS `cnt` FROM `groups` WHERE `parent_id`=@parent_id";
						NameValueCollection sqlParams = new NameValueCollection();
						sqlParams.Add("@parent_id", Guid.Empty.ToString());

						using ( DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams) )
						{
							if ( 0 < dataTable.Rows.Count )
							{
								return dataTable.Rows[0].intValue(0);
							}
						}
						return 0;
					}
					catch ( Exception exception )
					{
						throw exception;
					}
				} );
		}

		/// <summary>
		/// Covers every row in groups, nested ones included, whereas the other methods here handle
		/// only categories. Each name is decrypted with the old password and re-encrypted with the
		/// new one. Rows are updated one at a time, so if one fails, the rows before it already
		/// hold the new encryption.
		/// </summary>
		public static Task<bool> recryptValues(string oldPassword, string newPassword)
		{
			return Task.Run(
				async () =>
				{
					try
					{
						string sqlStr = $"SELECT `id`, `name` FROM `groups`";
						NameValueCollection sqlParams = new NameValueCollection();
						using ( DataTable dataTable = SqliteDb.mainDb().executeSqlSelect(sqlStr, sqlParams) )
						{
							foreach ( DataRow dataRow in dataTable.Rows )
							{
								Guid itemId = dataRow.guidValue(0);
								string groupName = await CryptHelper.decryptStringAsync(dataRow.stringValue(1), oldPassword);
								// The select's rows are already held in the DataTable, so running
								// updates while looping over them does not affect the loop.
								sqlStr = $"UPDATE `groups` SET `name`=@name WHERE `id`=@id";
								NameValueCollection saveParams = new NameValueCollection();
								saveParams.Add("@id", itemId.ToString());
								saveParams.Add("@name", await CryptHelper.encryptStringAsync(groupName, newPassword));

								SqliteDb.mainDb().executeSqlWithParams(sqlStr, saveParams);
							}
						}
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
