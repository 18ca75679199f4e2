using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace TalroVia.Core.Shared.Database;

/// <summary>
/// Prüft, ob die Nutzerdatenbank schon Inhalte hält. Die Datei selbst legt App.SetupSync bei jedem Start an;
/// vorhanden ist die Datenbank also erst, wenn eine frühere Synchronisation ihre Tabellenstände darin vermerkt hat.
/// </summary>
public class SollalorDatabaseValidatorService : ISollalorDatabaseValidatorService
{
    private readonly IUserService _userService;

    public SollalorDatabaseValidatorService(IUserService userService)
    {
        _userService = userService;
    }

    public bool DoesDatabaseExist()
    {
        // No active user or no connection counts as no database.
        var connection = _userService.TryGetCurrentActiveUser()?.UserConnection?.Connection;
        if (connection == null)
        {
            return false;
        }

        // The table name comes from the mapping, so it follows any table name set on
        // VersionStorageModel.
        var versionTable = connection.GetMapping<VersionStorageModel>().TableName;
        // The synchronous connection is locked while the count runs.
        using (connection.SynchronousConnection.Lock())
        {
            return connection.SynchronousConnection.ExecuteScalar<int>($"select count(*) from {versionTable}") > 0;
        }
    }
}
