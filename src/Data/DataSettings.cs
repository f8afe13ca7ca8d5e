/*
 * Holds the database path and backup options, stored as indented JSON at PathMap.dataSettingsPath
 * under the JsonProperty names. dataSettings() creates the one shared instance on first call.
 * loadSettings copies the file's values into that instance through setData, and writes the current
 * values out when the file is missing. saveSettings always serializes the shared instance,
 * whichever instance it is called on.
 */
using Newtonsoft.Json;
using PasswordManager.Properties;
using PasswordManager.Services;
using System.IO;
using System.Windows;

namespace PasswordManager.Data
{
	public class DataSettings
	{
		#region Database
		[JsonProperty( PropertyName = ( "path" ) )]
		public string pathToDb { get; set; } = "";
		#endregion

		#region Backups
		[JsonProperty( PropertyName = ( "backup_directory" ) )]
		public string backupDirectory { get; set; } = "";

		[JsonProperty( PropertyName = ( "backup_count" ) )]
		public int backupCount { get; set; } = 10;

		[JsonProperty( PropertyName = ( "backups_enabled" ) )]
		public bool backupsEnabled { get; set; }
		#endregion

		private static DataSettings? _dataSettings;

		public static DataSettings dataSettings()
		{
			if ( _dataSettings == null )
			{
				_dataSettings = new DataSettings();
			}
			return _dataSettings;
		}

		internal void setData(DataSettings dataSettings)
		{
			if ( dataSettings == null )
				return;
			pathToDb = dataSettings.pathToDb;
			backupsEnabled = dataSettings.backupsEnabled;
			backupDirectory = dataSettings.backupDirectory;
			// E.g. 0 becomes 1, 5000 becomes 999 and 10 stays 10.
			backupCount = Math.Clamp(dataSettings.backupCount, 1, 999); // Ограничиваем до трёх цифр
		}

		public void saveSettings()
		{
			try
			{
				string jsonString = JsonConvert.SerializeObject(_dataSettings, Formatting.Indented);
				File.WriteAllText(PathMap.dataSettingsPath, jsonString);
			}
			catch ( Exception saveException )
			{
				MessageBox.Show(saveException.StackTrace, saveException.Message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		public void loadSettings()
		{
			try
			{
				if ( File.Exists(PathMap.dataSettingsPath) )
				{
					string jsonString = File.ReadAllText(PathMap.dataSettingsPath);
					var dataSettings = JsonConvert.DeserializeObject<DataSettings>(jsonString);
					// Requires dataSettings() to have created the shared instance first, otherwise
					// the exception is caught below and shown. A file holding JSON null makes
					// setData return without change.
					_dataSettings!.setData(dataSettings!);
				}
				else
				{
					// A missing file is created from the current, possibly default, values.
					saveSettings();
				}
			}
			catch ( Exception loadException )
			{
				MessageBox.Show(loadException.Message, Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}
	}
}
