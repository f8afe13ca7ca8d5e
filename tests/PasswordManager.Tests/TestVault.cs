using System.Runtime.CompilerServices;
using PasswordManager.Data;
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PasswordManager.Tests;

/// <summary>
/// Makes a vault from Resources/empty as WelcomeControl does, and reloads it as DataCenter does,
/// without the screens. The tests share SqliteDb.mainDb() and DataCenter.dataCenter.
/// </summary>
public static class TestVault
{
    public static string testRoot { get; } = Path.Combine(Path.GetTempPath(), "password-manager-tests", Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Settings, licence and theme files go to a folder of the test run, not the user's.
    /// </summary>
    [ModuleInitializer]
    internal static void redirectUserFolders()
    {
        Directory.CreateDirectory(testRoot);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(testRoot, "config"));
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(testRoot, "documents"));
    }

    public static string newFolder()
    {
        string folder = Path.Combine(testRoot, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Copies the empty vault, sets its password and leaves it open and unlocked.
    /// </summary>
    public static async Task<string> createAsync(string password = "master-password")
    {
        string path = Path.Combine(newFolder(), "secrets.sgrd");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "empty"), path);
        DataSettings.dataSettings().pathToDb = path;
        SqliteDb.mainDb().SetConnection(path);
        await DataCenter.dataCenter.setNewPasword("secrets_guard", password);
        DataCenter.dataCenter.dataPassword = password;
        DataCenter.dataCenter.mainLibrary = new DataGroup();
        return path;
    }

    /// <summary>
    /// Builds the folder tree from the open vault the way DataCenter.loadDataAsync does.
    /// </summary>
    public static async Task<DataGroup> reloadAsync()
    {
        DataGroup library = new DataGroup();
        foreach (DataGroup category in await GroupsRepos.itemsByGroup(null))
        {
            DataCategory dataCategory = DataCategory.fromGroup(category);
            library.subItems.Add(dataCategory);
            await dataCategory.loadGroupAsync();
        }
        DataCenter.dataCenter.mainLibrary = library;
        return library;
    }
}
