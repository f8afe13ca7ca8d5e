/*
 * Handles the toolbar actions for the DataRecord set as this view's DataContext. It confirms a
 * move to trash, duplicates the record behind the trial check and reselects the copy, and hands
 * edits to the shared DataCenter. It also opens the record in a separate owned window and shows
 * its history. Each handler reads DataContext at the moment of the click, so the guarded handlers
 * do nothing when the context is not a DataRecord.
 */
using PasswordManager.Data;
using PasswordManager.Data.Managers.Records;
using PasswordManager.Windows;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PasswordManager.Controls.RecordView
{
    /// <summary>
    /// Interaction logic for RecordViewControl.xaml
    /// </summary>
    public partial class RecordViewControl : UserControl
    {
        public RecordViewControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private async void RecordViewToolbarControl_onDeleteClicked(object sender, EventArgs e)
        {
            if (DataContext is not DataRecord record)
            {
                return;
            }

            // The localized question has an {{ITEM_NAME}} placeholder, which is replaced with the
            // record's name. Only a Yes answer moves the record to trash; No leaves it untouched.
            string message = Properties.Resources.QuestionDeleteItem.Replace("{{ITEM_NAME}}", record.itemName);
            if( MessageBoxResult.Yes == MessageBox.Show(message, Properties.Resources.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                await DataCenter.dataCenter.actionMoveRecordToTrashAsync(record);
            }
        }

        /// <summary>
        /// Copies the record into its folder behind the same trial check as a new record, then
        /// selects the copy in the list by its own hash.
        /// </summary>
        private async void RecordViewToolbarControl_onDuplicateClicked(object sender, EventArgs e)
        {
            if (DataContext is not DataRecord record)
            {
                return;
            }
            if (!await DataCenter.dataCenter.showTrialWindow())
            {
                return;
            }

            DataRecord copyRecord = await RecordsManager.duplicateRecordAsync(record);
            // The hash is kept so the copy can be found again in passwordItems once the list is
            // regenerated. The selection then points at the instance the list holds, not at the
            // object the duplicate call returned.
            string copyRecordHash = copyRecord.itemHash;
            await DataCenter.dataCenter.generatePasswordList();
            DataRecord? addedRecord = DataCenter.dataCenter.passwordItems.FirstOrDefault((x) => x.itemHash == copyRecordHash);
            // If no item carries the copy's hash, the current selection is left as it was.
            if (null != addedRecord)
            {
                DataCenter.dataCenter.selectedRecord = addedRecord;
            }
        }

        private async void RecordViewToolbarControl_onEditClicked(object? sender, EventArgs e)
        {
            // The cast yields null when DataContext is not a DataRecord, and that null is passed
            // on as it is.
            await DataCenter.dataCenter.actionEditRecordAsync(this.DataContext as DataRecord);
        }

        private void RecordViewToolbarControl_onFavoritesClicked(object sender, EventArgs e)
        {
        }

        private void RecordViewToolbarControl_onOpenInNewWindowClicked(object sender, EventArgs e)
        {
            if (DataContext is not DataRecord record)
            {
                return;
            }

            // Owned by the main window and modeless, as the history window is.
            Window window = new Window()
            {
                Owner = Application.Current.MainWindow,
                Title = record.itemName,
                Content = new RecordViewControl() { DataContext = record },
                Width = 480,
                Height = 600,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // An edit archives the record and a delete trashes it: the window then closes, so its
            // toolbar never acts on a version that has left the folder.
            PropertyChangedEventHandler closeWhenGone = (s, args) =>
            {
                if (record.isArchive || record.isDeleted) window.Close();
            };
            record.PropertyChanged += closeWhenGone;
            // Unsubscribing on Closed removes the record's reference to the handler, so a closed
            // window is no longer called when the record changes later.
            window.Closed += (s, args) => record.PropertyChanged -= closeWhenGone;
            window.Show();
        }

        private void RecordViewToolbarControl_onShowHistoryClicked(object sender, EventArgs e)
        {
            // Owned by the main window, so it stays above it and closes with it. The record goes
            // onto its view model after construction and before Show.
            HistoryWindow window = new HistoryWindow() { Owner = Application.Current.MainWindow };
            window.viewModel.dataRecord = this.DataContext as DataRecord;
            window.Show();
        }
    }
}
