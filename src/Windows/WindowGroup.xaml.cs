/*
 * Dialog for naming a group and, when creating one, choosing its parent folder. configureForCreate
 * builds a flat list of choices: the vault entry comes first with a null group, followed by every
 * folder in the library tree in depth-first order, each shown by its full path. It preselects the
 * preferred parent, or falls back to the vault entry. configureForEdit hides the parent choice. OK
 * closes with true only when a name is entered, and the chosen values stay in viewModel.
 */
using PasswordManager.Data;
using PasswordManager.Services;
using PasswordManager.Windows.ViewModels;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace PasswordManager.Windows
{
    public partial class WindowGroup : Window
    {
        /// <summary>
        /// ToString returns displayName, so any control that shows items by their string form
        /// displays the folder path.
        /// </summary>
        public class ParentFolderOption {
            public DataGroup dataGroup { get; set; }
            public string displayName { get; set; } = "";


            public override string ToString() { return displayName; }
        }

        public class ViewModel : NotifyBase
        {
            public string groupName
            {
                get { return _groupName; }
                set { setProperty(ref _groupName, value); }
            }
            private string _groupName = "";

            public ObservableCollection<ParentFolderOption> parentFolders { get; } = new ObservableCollection<ParentFolderOption>();

            private ParentFolderOption _selectedParentFolder;
            public ParentFolderOption selectedParentFolder
            {
                get { return _selectedParentFolder; }
                set { setProperty(ref _selectedParentFolder, value); }
            }

            private bool _isParentSelectionVisible;
            public bool isParentSelectionVisible
            {
                get { return _isParentSelectionVisible; }
                set { setProperty(ref _isParentSelectionVisible, value); }
            }
        }

        public ViewModel viewModel { get; set; } = new ViewModel();

        public WindowGroup()
        {
            InitializeComponent();

            DataContext = viewModel;
        }

        public void configureForCreate(DataGroup preferredParent)
        {
            viewModel.isParentSelectionVisible = true;
            viewModel.parentFolders.Clear();
            // A null dataGroup stands for the top level. Because of this, a null preferredParent
            // matches this entry in the selection loop below.
            viewModel.parentFolders.Add(new ParentFolderOption() {
                displayName = Properties.Resources.section_Vault,
                dataGroup = null
            });

            var allSubitems = DataCenter.dataCenter.mainLibrary.subItems;
            foreach(var subitem in allSubitems) {
                addFolderOptions(subitem);
            }

            // The first option whose group equals preferredParent is selected, and the method
            // returns early.
            foreach(var folder in viewModel.parentFolders) {
                if(folder.dataGroup == preferredParent) {
                    viewModel.selectedParentFolder = folder;
                    return;
                }
            }

            // Reached when preferredParent is not in the tree; index 0 always exists because the
            // vault entry was added first.
            viewModel.selectedParentFolder = viewModel.parentFolders[0];
        }

        public void configureForEdit()
        {
            viewModel.isParentSelectionVisible = false;
        }

        /// <summary>
        /// Pre-order recursion adds each folder before its subfolders, so a parent always appears
        /// just above its descendants in the list.
        /// </summary>
        private void addFolderOptions(DataGroup folder)
        {
            viewModel.parentFolders.Add(new ParentFolderOption() {
                displayName = folder.getFullPath(),
                dataGroup = folder
            });

            foreach(var subitem in folder.subItems) {
                addFolderOptions(subitem);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            textName.Focus();
        }

        private void cancel_Clicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ok_Clicked(object sender, RoutedEventArgs e)
        {
            // Only a null or empty name is rejected; a name made of spaces passes.
            if(string.IsNullOrEmpty(viewModel.groupName))
                return;

            DialogResult = true;
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
                cancel_Clicked(this, null);
            else if(e.Key == Key.Return)
                ok_Clicked(this, null);
        }
    }
}
