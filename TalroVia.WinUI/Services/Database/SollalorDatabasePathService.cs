using System;
using System.IO;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.EntityModel.Synchronization.Services.Database;

namespace TalroVia.WinUI.Services.Database;

/// <summary>
/// Die Datenbanken liegen unter den lokalen App-Daten des Nutzers, eine Datei je Verbindungsname;
/// ein Test-Build hält seine in einem eigenen Ordner.
/// </summary>
public class SollalorDatabasePathService : IDatabasePathService, IDatabaseConfiguration
{
    private readonly bool _isTestBuild;

    public SollalorDatabasePathService(bool isTestBuild)
    {
        _isTestBuild = isTestBuild;
    }

    public string DatabaseBasePath => GetDatabasePath();

    /// <summary>
    /// Example: connection label "main" gives "main.db" in the database folder.
    /// </summary>
    public string DatabaseFilename(string connectionLabel) => $"{connectionLabel}.db";

    public string GetDatabasePath()
    {
        // Create makes the local app data folder if it is missing. Test builds use their own
        // folder, so their databases stay apart.
        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            _isTestBuild ? "TalroVia.Test" : "TalroVia",
            "Database");
    }

    public Task<IDatabaseConfiguration> SetupDatabaseMainPath()
    {
        // This also creates missing parents and does nothing if the folder exists.
        Directory.CreateDirectory(GetDatabasePath());
        return Task.FromResult<IDatabaseConfiguration>(this);
    }
}
