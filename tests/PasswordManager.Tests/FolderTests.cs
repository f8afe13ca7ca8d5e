/*
 * Tests GroupsManager and RecordsManager against a fresh vault: creating a category and a
 * sub-folder, moving folders, refusing a move into a folder's own descendant, deleting a folder
 * with everything under it, and moving or trashing records. Each test changes the vault through
 * the managers, then rebuilds the tree with TestVault.reloadAsync. The asserts therefore check
 * what is stored, not the objects the managers returned. recordRowsIn skips the loaders and counts
 * rows of the records table directly.
 */
using PasswordManager.Data;
using PasswordManager.Data.Managers.Groups;
using PasswordManager.Data.Managers.Records;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using Xunit;

namespace PasswordManager.Tests;

/// <summary>
/// The managers beneath the main screen's folder and record actions.
/// </summary>
public class FolderTests
{
    /// <summary>
    /// The query has no filter beyond parent_id, so it counts every row under the folder, including
    /// any the loader would not show.
    /// </summary>
    static int recordRowsIn(Guid folderId)
    {
        using var table = SqliteDb.mainDb().executeSqlSelect("SELECT COUNT(`id`) FROM `records` WHERE `parent_id`=@parent_id",
            new System.Collections.Specialized.NameValueCollection { { "@parent_id", folderId.ToString() } });
        // COUNT yields exactly one row, so Rows[0] exists even for a folder with no records.
        return table.Rows[0].intValue(0);
    }

    [Fact]
    public async Task CategoryAndSubFolderReadBackAfterReload()
    {
        await TestVault.createAsync();
        DataCategory category = await GroupsManager.newCategoryAsync("Work");
        await GroupsManager.newGroupAsync(category, "Mail");

        // Assert.Single checks that Work is the only top-level group and Mail its only sub-folder.
        DataGroup readCategory = Assert.Single((await TestVault.reloadAsync()).subItems);
        Assert.Equal("Work", readCategory.itemName);
        Assert.Equal("Mail", Assert.Single(readCategory.subItems).itemName);
    }

    [Fact]
    public async Task FolderMovesUnderAnotherFolderAndToTheTopLevel()
    {
        await TestVault.createAsync();
        DataCategory work = await GroupsManager.newCategoryAsync("Work");
        DataCategory home = await GroupsManager.newCategoryAsync("Home");
        DataGroup mail = await GroupsManager.newGroupAsync(work, "Mail");
        DataGroup bank = await GroupsManager.newGroupAsync(work, "Bank");

        // Mail moves under another top-level category; Bank, given a null target, becomes a
        // top-level folder.
        await GroupsManager.moveGroupAsync(mail, home);
        await GroupsManager.moveGroupAsync(bank, null);

        DataGroup library = await TestVault.reloadAsync();
        // The names are sorted before comparing, so the test does not depend on the order groups
        // load in.
        Assert.Equal(["Bank", "Home", "Work"], library.subItems.Select((x) => x.itemName).Order());
        // Work is left with no sub-folders once both have moved.
        Assert.Empty(library.subItems.Single((x) => x.itemName == "Work").subItems);
        Assert.Equal("Mail", Assert.Single(library.subItems.Single((x) => x.itemName == "Home").subItems).itemName);
    }

    [Fact]
    public async Task FolderCannotMoveIntoItsOwnSubFolder()
    {
        await TestVault.createAsync();
        DataCategory work = await GroupsManager.newCategoryAsync("Work");
        DataGroup mail = await GroupsManager.newGroupAsync(work, "Mail");
        DataGroup archive = await GroupsManager.newGroupAsync(mail, "Archive");

        // Archive sits two levels under Work, so moving Work into it would put Work inside itself.
        // canMoveGroup answers false, and moveGroupAsync throws instead of moving.
        Assert.False(GroupsManager.canMoveGroup(work, archive));
        await Assert.ThrowsAsync<InvalidOperationException>(() => GroupsManager.moveGroupAsync(work, archive));

        // The reload shows Work, Mail and Archive still nested as before the refused move.
        DataGroup readWork = Assert.Single((await TestVault.reloadAsync()).subItems);
        Assert.Equal("Archive", Assert.Single(Assert.Single(readWork.subItems).subItems).itemName);
    }

    [Fact]
    public async Task FolderIsDeletedWithItsSubFoldersAndRecords()
    {
        await TestVault.createAsync();
        DataCategory work = await GroupsManager.newCategoryAsync("Work");
        DataGroup mail = await GroupsManager.newGroupAsync(work, "Mail");
        // One record directly in Work and one in its sub-folder Mail, so the delete must reach
        // both levels.
        await RecordsManager.newRecordAsync(work, "Intranet");
        await RecordsManager.newRecordAsync(mail, "Webmail");
        await GroupsManager.newCategoryAsync("Home");

        DataGroup library = await TestVault.reloadAsync();
        // The folder passed in comes from the reloaded tree, not from the object newCategoryAsync
        // returned.
        await GroupsManager.deleteGroupAsync(library.subItems.Single((x) => x.itemName == "Work"));

        Assert.Equal("Home", Assert.Single((await TestVault.reloadAsync()).subItems).itemName);
        // Rows are counted in the table itself, so the records of Work and Mail must be gone from
        // storage, not only from the tree.
        Assert.Equal((0, 0), (recordRowsIn(work.itemId), recordRowsIn(mail.itemId)));
        // Only Home's row is left in the groups table, so the rows of Work and of Mail were both
        // removed.
        Assert.Equal(1, await GroupsRepos.itemsCount());
    }

    [Fact]
    public async Task RecordsMoveToAnotherFolder()
    {
        await TestVault.createAsync();
        DataCategory work = await GroupsManager.newCategoryAsync("Work");
        DataCategory home = await GroupsManager.newCategoryAsync("Home");
        DataRecord mail = await RecordsManager.newRecordAsync(work, "Mail");
        DataRecord bank = await RecordsManager.newRecordAsync(work, "Bank");

        // Both records move in a single call.
        await RecordsManager.moveRecordsAsync([mail, bank], home);

        DataGroup library = await TestVault.reloadAsync();
        Assert.Empty(library.subItems.Single((x) => x.itemName == "Work").recordItems);
        Assert.Equal(["Bank", "Mail"], library.subItems.Single((x) => x.itemName == "Home").recordItems.Select((x) => x.itemName).Order());
    }

    [Fact]
    public async Task RecordsMovedToTrashAreNotLoaded()
    {
        await TestVault.createAsync();
        DataCategory work = await GroupsManager.newCategoryAsync("Work");
        DataRecord mail = await RecordsManager.newRecordAsync(work, "Mail");
        await RecordsManager.newRecordAsync(work, "Bank");

        // Trashed records are left out of the loaded tree and out of itemsActiveCount, which here
        // counts only Bank.
        await RecordsManager.moveToTrashAsync([mail]);

        Assert.Equal("Bank", Assert.Single(Assert.Single((await TestVault.reloadAsync()).subItems).recordItems).itemName);
        Assert.Equal(1, await RecordsRepos.itemsActiveCount());
    }
}
