/*
 * Tests the vault file and the licence. A new vault opens only with its own password. Changing the
 * master password keeps the data and leaves a single file in the folder, while a wrong old
 * password changes nothing. Backups on open keep the newest copies up to backupCount, and a
 * refused activation leaves no licence. Each vault test calls TestVault.createAsync, which sets
 * the shared connection and the DataCenter state the later calls rely on.
 */
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using Xunit;

namespace PasswordManager.Tests;

public class VaultTests
{
    [Fact]
    public async Task NewVaultOpensWithItsPasswordAndRefusesAnother()
    {
        string path = await TestVault.createAsync("correct horse");
        // The connection is closed and reopened, so checkDatabase works on the file as written
        // rather than on the session that created it.
        SqliteDb.mainDb().CloseConnection();

        SqliteDb.mainDb().SetConnection(path);
        Assert.True(await DatabaseRepos.checkDatabase("correct horse"));
        Assert.False(await DatabaseRepos.checkDatabase("wrong horse"));
        // secrets_guard is the password createAsync passes to setNewPasword before the real one,
        // so it must no longer open the vault.
        Assert.False(await DatabaseRepos.checkDatabase("secrets_guard"));
    }

    [Fact]
    public async Task ChangedMasterPasswordOpensTheVaultAndKeepsItsData()
    {
        string path = await TestVault.createAsync("old password");
        await Data.Managers.Groups.GroupsManager.newCategoryAsync("Bank");

        await DataCenter.dataCenter.changeMasterPasswordAsync("old password", "new password");

        // The password held in DataCenter follows the change.
        Assert.Equal("new password", DataCenter.dataCenter.dataPassword);
        Assert.False(await DatabaseRepos.checkDatabase("old password"));
        Assert.True(await DatabaseRepos.checkDatabase("new password"));
        Assert.Equal("Bank", (await TestVault.reloadAsync()).subItems.Single().itemName);
        // The vault's folder holds a single file after the change, so no second copy is left
        // beside it.
        Assert.Single(Directory.GetFiles(Path.GetDirectoryName(path)!));
    }

    [Fact]
    public async Task WrongOldPasswordLeavesTheVaultAsItWas()
    {
        await TestVault.createAsync("old password");
        await Data.Managers.Groups.GroupsManager.newCategoryAsync("Bank");

        // A wrong old password throws, and the checks below show the password, the vault and its
        // data untouched.
        await Assert.ThrowsAsync<InvalidOperationException>(() => DataCenter.dataCenter.changeMasterPasswordAsync("not it", "new password"));

        Assert.Equal("old password", DataCenter.dataCenter.dataPassword);
        Assert.True(await DatabaseRepos.checkDatabase("old password"));
        Assert.Equal("Bank", (await TestVault.reloadAsync()).subItems.Single().itemName);
    }

    [Fact]
    public async Task BackupsOnOpenKeepOnlyTheNewestCopies()
    {
        string path = await TestVault.createAsync();
        SqliteDb.mainDb().CloseConnection();
        DataSettings settings = DataSettings.dataSettings();
        settings.backupDirectory = TestVault.newFolder();
        settings.backupCount = 2;

        // With false as the second argument the call returns true but writes no backup.
        Assert.True(BackupManager.tryCreateBackupOnOpen(path, false, out _));
        Assert.Empty(BackupManager.getBackupFiles(path, settings.backupDirectory));
        List<string> made = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            Assert.True(BackupManager.tryCreateBackupOnOpen(path, true, out string message), message);
            // getBackupFiles lists the newest first, as the final check expects, so First() is the
            // copy just made.
            made.Add(BackupManager.getBackupFiles(path, settings.backupDirectory).First().Name);
            Thread.Sleep(5);
        }

        // backupCount is 2, so after three copies only the last two remain, newest first, and the
        // first copy has been removed.
        Assert.Equal([made[2], made[1]], BackupManager.getBackupFiles(path, settings.backupDirectory).Select(x => x.Name));
        settings.backupDirectory = "";
        // With an empty backup folder setting the call fails and reports a non-empty message.
        Assert.False(BackupManager.tryCreateBackupOnOpen(path, true, out string error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public async Task ActivationIsRefusedAndTheCopyStaysUnlicensed()
    {
        // Activation is refused, so no licence file is written, the licence check fails, and the
        // licensee name is empty.
        Assert.False(await LicenseHelper.activateLicense("someone@example.com", "AAAA-BBBB-CCCC-DDDD"));
        Assert.False(File.Exists(PathMap.dataLicensePath));
        Assert.False(await LicenseHelper.checkLicenseAsync());
        Assert.Equal("", await LicenseHelper.getLicensedToName());
    }
}
