/*
 * Drives the main screen. Menu handlers open dialogs or call the data managers, and report any
 * failure in a message box. Tree and list handlers keep DataCenter's selected folder and record
 * count in step with the screen. Folder and record drags share one start point: a press stores
 * where it happened and what was under it, and a move past the system drag distance starts
 * DoDragDrop. The folder tree's DragOver and Drop accept either a dragged folder or an array of
 * records. Loading the data waits for the Loaded event, after the progress bar is handed to
 * DataCenter.
 */
using Microsoft.Win32;
using PasswordManager.Data;
using PasswordManager.Data.Managers.Groups;
using PasswordManager.Data.Managers.Records;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using PasswordManager.Services.Import;
using PasswordManager.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PasswordManager.Controls
{
    /// <summary>
    /// The main screen: folders, records and the selected record. DataContext: DataCenter.
    /// </summary>
    public partial class PasswordManagerControl : UserControl
    {
        /// <summary>
        /// Handlers are attached outside this control; the control only raises it.
        /// </summary>
        public event EventHandler? onLockScreen;

        /// <summary>
        /// Position of the last left press in the tree or the list, relative to the window root
        /// because GetPosition gets null; isDragMove measures from it.
        /// </summary>
        private Point dragStartPoint;
        // The folder under the mouse when the button went down, dragged once the mouse moves.
        private DataGroup? dragGroup;
        /// <summary>
        /// True from a press on a record item until the release or the start of a drag; a press on
        /// the list's empty area leaves it false, so no drag starts.
        /// </summary>
        private bool isRecordPressed;
        // A record of a multiple selection pressed without a drag yet; releasing selects it alone.
        private ListBoxItem? pendingRecordItem;

        public PasswordManagerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An async void event handler, so every load failure is caught here; an exception leaving
        /// it would go to the dispatcher instead.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Assigned before loadDataAsync runs, so the bar is in place for that call.
            DataCenter.dataCenter.progressIndicator = progressBar;
            try
            {
                await DataCenter.dataCenter.loadDataAsync();
            }
            catch (Exception ex)
            {
                showError(ex);
            }
        }

        private static void showError(Exception ex)
        {
            // Only the exception's message is shown, with the application title as caption.
            MessageBox.Show(ex.Message, Properties.Resources.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        // Menus

        /// <summary>
        /// Imports the rows of a CSV file into a new folder named after the file, under the selected
        /// folder (the top level if none). The whole import counts against the trial.
        /// </summary>
        private async void importCsv_Clicked(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "CSV|*.csv";
            // ShowDialog returns bool?, so a cancel or a closed dialog (false or null) ends the
            // import.
            if (ofd.ShowDialog() != true) { return; }

            List<PasswordImportItem> importItems;
            try
            {
                // Parsing comes before the trial check, so the trial window gets the number of
                // rows actually mapped; an unreadable or empty file stops here with its message.
                importItems = CsvImportMapper.readItems(ofd.FileName);
            }
            catch (Exception ex)
            {
                showError(ex);
                return;
            }
            // When the trial window answers false, the import ends with nothing written.
            if (!await DataCenter.dataCenter.showTrialWindow(importItems.Count)) { return; }

            // Read once here; the import uses this folder even if the selection changes while it
            // runs.
            DataGroup? parentGroup = DataCenter.dataCenter.selectedGroup;
            // Progress<int> is created on the UI thread, so its callback runs there and may set
            // the bar directly.
            Progress<int> progress = new Progress<int>((value) => progressBar.Value = value);
            progressBar.Visibility = Visibility.Visible;
            try
            {
                var importResult = await PasswordImportService.importAsync(parentGroup, Path.GetFileNameWithoutExtension(ofd.FileName), importItems, progress);
                // The parent is expanded so that the new folder's item exists and takes the selection.
                TreeViewItem? parentItem = null == parentGroup ? null : folderItemFor(parentGroup);
                if (null != parentItem)
                {
                    parentItem.IsExpanded = true;
                }
                // Sets the selected flag on the folder itself as well as the DataCenter selection.
                importResult.importedFolder.isSelected = true;
                DataCenter.dataCenter.selectedGroup = importResult.importedFolder;
            }
            catch (Exception ex)
            {
                showError(ex);
            }
            finally
            {
                // Runs on success and on failure alike, so the bar is hidden and back at 0 for the
                // next import.
                progressBar.Visibility = Visibility.Collapsed;
                progressBar.Value = 0;
            }
        }

        /// <summary>
        /// The selection is cleared so that the next session does not show this one's records.
        /// </summary>
        private void lock_Clicked(object sender, RoutedEventArgs e)
        {
            DataCenter.dataCenter.selectedGroup = null;
            // When no handler is attached, nothing is raised.
            onLockScreen?.Invoke(this, EventArgs.Empty);
        }

        private void exit_Clicked(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void passwordGenerator_Clicked(object sender, RoutedEventArgs e)
        {
            // Owned by this control's window, so it stays in front of it while it is modal.
            new GeneratorWindow() { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void settings_Clicked(object sender, RoutedEventArgs e)
        {
            new WindowSettings() { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private async void activate_Clicked(object sender, RoutedEventArgs e)
        {
            new RegkeyWindow() { Owner = Window.GetWindow(this) }.ShowDialog();
            // The licence is checked again once the dialog closes, whatever it returned, and the
            // result replaces isActivated.
            DataCenter.dataCenter.isActivated = await LicenseHelper.checkLicenseAsync();
        }

        private void webSite_Clicked(object sender, RoutedEventArgs e)
        {
            CommonActions.openUrl(Properties.Resources.TextUrlWebSite);
        }

        private void about_Clicked(object sender, RoutedEventArgs e)
        {
            new AboutWindow() { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void toggleTheme_Clicked(object sender, RoutedEventArgs e)
        {
            ThemeManager.toggleTheme();
        }

        // Folders

        private void folderTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // No selection, or a selected item that is not a DataGroup, sets null.
            DataCenter.dataCenter.selectedGroup = e.NewValue as DataGroup;
        }

        /// <summary>
        /// The chosen parent null makes a top-level category, else a folder under that parent.
        /// </summary>
        private async void addFolder_Clicked(object sender, RoutedEventArgs e)
        {
            WindowGroup groupWindow = new WindowGroup() { Owner = Window.GetWindow(this) };
            // Receives the current folder, which may be null.
            groupWindow.configureForCreate(DataCenter.dataCenter.selectedGroup);
            if (groupWindow.ShowDialog() != true) { return; }

            // The parent chosen in the dialog, not the tree's selection, decides where the new
            // folder goes.
            DataGroup? parentGroup = groupWindow.viewModel.selectedParentFolder?.dataGroup;
            try
            {
                if (null == parentGroup)
                {
                    await GroupsManager.newCategoryAsync(groupWindow.viewModel.groupName);
                }
                else
                {
                    await GroupsManager.newGroupAsync(parentGroup, groupWindow.viewModel.groupName);
                }
            }
            catch (Exception ex)
            {
                showError(ex);
            }
        }

        private async void renameFolder_Clicked(object sender, RoutedEventArgs e)
        {
            DataGroup? dataGroup = DataCenter.dataCenter.selectedGroup;
            // Nothing to rename without a selected folder.
            if (null == dataGroup) { return; }

            WindowGroup groupWindow = new WindowGroup() { Owner = Window.GetWindow(this) };
            groupWindow.configureForEdit();
            // The dialog opens with the current name filled in.
            groupWindow.viewModel.groupName = dataGroup.itemName;
            if (groupWindow.ShowDialog() != true) { return; }

            try
            {
                dataGroup.itemName = groupWindow.viewModel.groupName;
                await GroupsRepos.writeGroupAsync(dataGroup);
            }
            catch (Exception ex)
            {
                showError(ex);
            }
        }

        private async void deleteFolder_Clicked(object sender, RoutedEventArgs e)
        {
            DataGroup? dataGroup = DataCenter.dataCenter.selectedGroup;
            if (null == dataGroup) { return; }
            // The {{GROUP_NAME}} placeholder in the question takes the folder's name; any answer
            // but Yes cancels.
            if (MessageBoxResult.Yes != MessageBox.Show(Properties.Resources.QuestionDeleteGroup.Replace("{{GROUP_NAME}}", dataGroup.itemName), Properties.Resources.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question)) { return; }

            try
            {
                await GroupsManager.deleteGroupAsync(dataGroup);
                // Cleared only after the delete succeeds, so a failed delete leaves the folder
                // selected.
                DataCenter.dataCenter.selectedGroup = null;
            }
            catch (Exception ex)
            {
                showError(ex);
            }
        }

        private void folderTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = e.GetPosition(null);
            // A press on the empty area leaves dragGroup null, so the following moves start no
            // drag.
            dragGroup = folderItemAt(e.OriginalSource)?.DataContext as DataGroup;
        }

        private void folderTree_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only when a folder was pressed, the button is still down and the mouse
            // has moved past the system's minimum drag distance.
            if (null == dragGroup || MouseButtonState.Pressed != e.LeftButton || !isDragMove(e)) { return; }

            DataGroup dataGroup = dragGroup;
            // Cleared before DoDragDrop, which blocks until the drag ends, so later moves do not
            // start a second drag of the same press.
            dragGroup = null;
            // The folder travels under its own type as the data format, which DragOver and Drop
            // test for.
            DragDrop.DoDragDrop(folderTree, new DataObject(typeof(DataGroup), dataGroup), DragDropEffects.Move);
        }

        private void folderTree_DragOver(object sender, DragEventArgs e)
        {
            DataGroup? targetGroup = folderItemAt(e.OriginalSource)?.DataContext as DataGroup;
            bool canDrop = false;
            if (e.Data.GetDataPresent(typeof(DataGroup)))
            {
                // targetGroup is null over the empty area, which stands for the top level;
                // canMoveGroup decides for both cases.
                canDrop = GroupsManager.canMoveGroup((DataGroup)e.Data.GetData(typeof(DataGroup)), targetGroup);
            }
            else if (e.Data.GetDataPresent(typeof(DataRecord[])))
            {
                // Records may go only onto a folder, never onto the empty area.
                canDrop = null != targetGroup;
            }
            e.Effects = canDrop ? DragDropEffects.Move : DragDropEffects.None;
            // Marked handled so the effect chosen here is the one shown.
            e.Handled = true;
        }

        /// <summary>
        /// A folder dropped on a folder moves under it, on the empty area to the top level. Records
        /// move only onto a folder, and the list is rebuilt.
        /// </summary>
        private async void folderTree_Drop(object sender, DragEventArgs e)
        {
            DataGroup? targetGroup = folderItemAt(e.OriginalSource)?.DataContext as DataGroup;
            try
            {
                if (e.Data.GetDataPresent(typeof(DataGroup)))
                {
                    DataGroup dataGroup = (DataGroup)e.Data.GetData(typeof(DataGroup));
                    // Checked again at drop time, because the DragOver answer is not carried into
                    // the drop.
                    if (GroupsManager.canMoveGroup(dataGroup, targetGroup))
                    {
                        await GroupsManager.moveGroupAsync(dataGroup, targetGroup);
                    }
                }
                else if (e.Data.GetDataPresent(typeof(DataRecord[])) && null != targetGroup)
                {
                    await RecordsManager.moveRecordsAsync((DataRecord[])e.Data.GetData(typeof(DataRecord[])), targetGroup);
                    // Awaited after the move completes, so the list is built from the moved
                    // records.
                    await DataCenter.dataCenter.generatePasswordList();
                }
            }
            catch (Exception ex)
            {
                showError(ex);
            }
        }

        /// <summary>
        /// The tree item holding the element under the mouse, or null on the empty area.
        /// </summary>
        private static TreeViewItem? folderItemAt(object originalSource)
        {
            DependencyObject? element = originalSource as DependencyObject;
            // Walks up from the hit element until it meets a TreeViewItem or runs out of parents.
            while (null != element && element is not TreeViewItem)
            {
                // VisualTreeHelper.GetParent accepts only visuals, so for other elements such as a
                // text Run the logical parent is taken.
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as TreeViewItem;
        }

        /// <summary>
        /// Found through the items of its parents, so it exists only while they are expanded.
        /// </summary>
        private TreeViewItem? folderItemFor(DataGroup dataGroup)
        {
            // Recurses up to the top-level folder, whose item comes from the tree itself. For C
            // inside B inside A, the tree gives A's item, A's item gives B's, and B's gives C's. A
            // collapsed ancestor has no generated items, so the result is null.
            ItemsControl? parentControl = null == dataGroup.dataParent ? folderTree : folderItemFor(dataGroup.dataParent);
            return parentControl?.ItemContainerGenerator.ContainerFromItem(dataGroup) as TreeViewItem;
        }

        private bool isDragMove(MouseEventArgs e)
        {
            Vector offset = dragStartPoint - e.GetPosition(null);
            // A move on either axis past its threshold counts; e.g. with a horizontal threshold of
            // 4, a move of 5 pixels right is a drag even with no vertical move.
            return Math.Abs(offset.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(offset.Y) > SystemParameters.MinimumVerticalDragDistance;
        }

        // Records

        /// <summary>
        /// selectedRecord follows the list through its SelectedItem binding; the count is set here.
        /// </summary>
        private void listRecords_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItems holds every selected record, so the count is 0 when nothing is
            // selected.
            DataCenter.dataCenter.selectedRecordsCount = listRecords.SelectedItems.Count;
        }

        private void addRecord_Clicked(object sender, RoutedEventArgs e)
        {
            // The new record goes to the selected folder, which may be null.
            DataCenter.dataCenter.actionNewRecord(DataCenter.dataCenter.selectedGroup);
        }

        private async void deleteRecords_Clicked(object sender, RoutedEventArgs e)
        {
            // Copied before the question is asked, so the names shown and the records removed are
            // the ones selected at this moment.
            List<DataRecord> dataRecords = listRecords.SelectedItems.Cast<DataRecord>().ToList();
            if (0 == dataRecords.Count) { return; }
            // The names are joined with commas, e.g. Mail, Bank, and fill the {{ITEM_NAME}}
            // placeholder.
            string recordNames = string.Join(", ", dataRecords.Select((x) => x.itemName));
            if (MessageBoxResult.Yes != MessageBox.Show(Properties.Resources.QuestionDeleteItem.Replace("{{ITEM_NAME}}", recordNames), Properties.Resources.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question)) { return; }

            try
            {
                await DataCenter.dataCenter.actionMoveRecordsToTrashAsync(dataRecords);
            }
            catch (Exception ex)
            {
                showError(ex);
            }
        }

        /// <summary>
        /// A press on a record of a multiple selection keeps the selection, so that all of it can
        /// be dragged.
        /// </summary>
        private void listRecords_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = e.GetPosition(null);
            pendingRecordItem = null;
            // ContainerFromElement finds the ListBoxItem that holds the clicked element; it is
            // null for a press outside any item.
            ListBoxItem? recordItem = ItemsControl.ContainerFromElement(listRecords, e.OriginalSource as DependencyObject) as ListBoxItem;
            isRecordPressed = null != recordItem;
            // Ctrl or Shift presses fall through to the list, so selection by modifier keys works
            // as usual.
            if (null != recordItem && recordItem.IsSelected && 1 < listRecords.SelectedItems.Count && ModifierKeys.None == Keyboard.Modifiers)
            {
                pendingRecordItem = recordItem;
                // Marking the press handled stops the list from narrowing the selection to this
                // item; the release or a drag decides what happens next.
                e.Handled = true;
            }
        }

        private void listRecords_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isRecordPressed = false;
            if (null != pendingRecordItem)
            {
                // Reached only when no drag started, since a drag clears pendingRecordItem; the
                // press then acts as a plain click and selects just that record.
                listRecords.UnselectAll();
                pendingRecordItem.IsSelected = true;
                pendingRecordItem = null;
            }
        }

        private void listRecords_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!isRecordPressed || MouseButtonState.Pressed != e.LeftButton || !isDragMove(e)) { return; }

            isRecordPressed = false;
            // Both are cleared, so the release after the drag keeps the whole selection.
            pendingRecordItem = null;
            // Every selected record travels in one array, including the pressed one.
            DataRecord[] dataRecords = listRecords.SelectedItems.Cast<DataRecord>().ToArray();
            // Guards against a drag that begins while nothing is selected.
            if (0 == dataRecords.Length) { return; }
            DragDrop.DoDragDrop(listRecords, new DataObject(typeof(DataRecord[]), dataRecords), DragDropEffects.Move);
        }
    }
}
