/*
 * Lets the user attach a file to a binary field. The picked file is read whole into a new DataFile
 * with a fresh id, which is linked into the DataContext's DataField, shown by name and size, and
 * reported through onChanged. When the DataContext becomes a file field, its stored file's name
 * and size are shown.
 */
using Microsoft.Win32;
using PasswordManager.Data;
using PasswordManager.Services;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.NewRecords.Fields
{
	/// <summary>
	/// Interaction logic for FileFieldControl.xaml
	/// </summary>
	public partial class FileFieldControl : UserControl
	{
		public event EventHandler? onChanged;

		public FileFieldControl()
		{
			InitializeComponent();
		}

		private void browseFile_Clicked(object sender, RoutedEventArgs e)
		{
			DataField? df = this.DataContext as DataField;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			if (openFileDialog.ShowDialog() == true) {
				DataFile newFile = new DataFile() {
					fileId = Guid.NewGuid(),
					fileName = Path.GetFileName(openFileDialog.FileName),
					fileBytes = File.ReadAllBytes(openFileDialog.FileName)
				};
				// The size is the byte count of the whole file as read.
				newFile.fileSize = newFile.fileBytes.Length;

				// fieldValue holds the id as text, so the value is non-empty and a required check
				// on it passes.
				df!.fieldValue = newFile.fileId.ToString();
				df.dataFile = newFile;

				textFileName.Text = newFile.fileName;
				textFileName.ToolTip = newFile.fileName;
				textFileSize.Text = ConvertHelper.fileSize(newFile.fileSize);
				onChanged!(this, null!);
			}
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Contexts that are not a DataField leave the display unchanged.
			if (this.DataContext is not DataField df) return;
			if (df.isBinaryFile) {
				textFileName.Text = df.dataFile.fileName;
				textFileName.ToolTip = df.dataFile.fileName;
				textFileSize.Text = ConvertHelper.fileSize(df.dataFile.fileSize);
			}
		}
	}
}
