/*
 * Keeps the folder tree in the database and in memory in step. Top-level folders have a null
 * dataParent and sit in DataCenter.dataCenter.mainLibrary.subItems, and all others sit in their
 * parent's subItems. Creation inserts a row, reads it back by id and attaches the object read back
 * to its parent list. Moves are checked first, saved with one parent update, and only then
 * reflected in the in-memory lists, so a failed save leaves memory unchanged.
 */
using PasswordManager.Data.Managers.Records;
using PasswordManager.Data.Repositories;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PasswordManager.Data.Managers.Groups
{
    public class GroupsManager
    {
        public static async Task deleteGroupAsync(DataGroup dataGroup)
        {
            // Records are removed from the database through RecordsManager, which leaves
            // recordItems untouched, so this list can be walked without a copy.
            foreach (var item in dataGroup.recordItems)
            {
                await RecordsManager.deleteRecordAsync(item);
            }
            // A copy is walked because each recursive call removes the child from this group's
            // subItems when the child's dataParent is this group.
            foreach (var item in dataGroup.subItems.ToList())
            {
                await deleteGroupAsync(item);
                await GroupsRepos.deleteGroup(item.itemId);
            }
            dataGroup.subItems.Clear();
            if (dataGroup.dataParent != null)
            {
                dataGroup.dataParent.subItems.Remove(dataGroup);
            }
            else
            {
                DataCenter.dataCenter.mainLibrary.subItems.Remove(dataGroup);
            }
            await GroupsRepos.deleteGroup(dataGroup.itemId);
        }
        public static async Task moveGroupAsync(DataGroup dataGroup, DataGroup targetParent)
        {
            if (dataGroup == null)
            {
                throw new ArgumentNullException(nameof(dataGroup));
            }
            if (ReferenceEquals(dataGroup, targetParent))
            {
                throw new InvalidOperationException("A folder cannot be moved into itself.");
            }
            // This also covers moving a top-level folder to the top level, since both parents are
            // then null.
            if (ReferenceEquals(dataGroup.dataParent, targetParent))
            {
                return;
            }
            // Example: moving A into its grandchild C walks C, B, A and hits A, so the move is
            // refused. A null target ends the walk at once and passes this check.
            if (isDescendantOf(targetParent, dataGroup))
            {
                throw new InvalidOperationException("A folder cannot be moved into one of its subfolders.");
            }
            // Guid.Empty is stored as the parent id of a top-level folder.
            var targetParentId = targetParent?.itemId ?? Guid.Empty;
            var updated = await GroupsRepos.updateParent(dataGroup.itemId, targetParentId);
            if (!updated)
            {
                throw new InvalidOperationException("The destination folder could not be saved.");
            }
            var sourceCollection = dataGroup.dataParent == null
                ? DataCenter.dataCenter.mainLibrary.subItems
                : dataGroup.dataParent.subItems;
            var targetCollection = targetParent == null
                ? DataCenter.dataCenter.mainLibrary.subItems
                : targetParent.subItems;
            sourceCollection.Remove(dataGroup);
            dataGroup.dataParent = targetParent;
            if (!targetCollection.Contains(dataGroup))
            {
                targetCollection.Add(dataGroup);
            }
        }
        /// <summary>
        /// Applies the same checks as moveGroupAsync without throwing. It also returns false when
        /// the folder already sits under the target, a case that moveGroupAsync treats as a silent
        /// no-op.
        /// </summary>
        public static bool canMoveGroup(DataGroup dataGroup, DataGroup targetParent)
        {
            return dataGroup != null
                && !ReferenceEquals(dataGroup, targetParent)
                && !ReferenceEquals(dataGroup.dataParent, targetParent)
                && !isDescendantOf(targetParent, dataGroup);
        }
        private static bool isDescendantOf(DataGroup possibleDescendant, DataGroup ancestor)
        {
            var currentGroup = possibleDescendant;
            while (currentGroup != null)
            {
                if (ReferenceEquals(currentGroup, ancestor))
                {
                    return true;
                }
                currentGroup = currentGroup.dataParent;
            }
            return false;
        }
        public static async Task<DataCategory> newCategoryAsync(string categoryName)
        {
            var dataCategory = new DataCategory
            {
                itemId = System.Guid.NewGuid(),
                itemName = categoryName,
                dataParent = null
            };
            // If the insert fails, the unsaved category is returned and is never added to the
            // library.
            var successInsert = await CategoriesRepos.insertItem(dataCategory);
            if (successInsert)
            {
                dataCategory = await CategoriesRepos.itemById(dataCategory.itemId);
                DataCenter.dataCenter.mainLibrary.subItems.Add(dataCategory);
            }
            return dataCategory;
        }

        public static async Task<DataGroup> newGroupAsync(DataGroup parentGroup, string groupName)
        {
            var dataGroup = new DataGroup
            {
                itemId = System.Guid.NewGuid(),
                itemName = groupName,
                dataParent = parentGroup
            };
            await GroupsRepos.insertGroup(dataGroup);
            // The object read back replaces the local one, so the parent link and list membership
            // are set on it afterwards.
            dataGroup = await GroupsRepos.itemById(dataGroup.itemId);
            if (parentGroup != null)
            {
                dataGroup.dataParent = parentGroup;
                parentGroup.subItems.Add(dataGroup);
            }
            else
            {
                DataCenter.dataCenter.mainLibrary.subItems.Add(dataGroup);
            }
            return dataGroup;
        }
    }
}
