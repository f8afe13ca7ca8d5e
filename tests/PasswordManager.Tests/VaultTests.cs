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
        SqliteDb.mainDb().CloseConnection();

        SqliteDb.mainDb().SetConnection(path);
        Assert.True(await DatabaseRepos.checkDatabase("correct horse"));
        Assert.False(await DatabaseRepos.checkDatabase("wrong horse"));
        Assert.False(await DatabaseRepos.checkDatabase("secrets_guard"));
    }
}
