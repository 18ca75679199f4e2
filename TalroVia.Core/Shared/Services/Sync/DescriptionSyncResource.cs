namespace TalroVia.Core.Shared.Services.Sync;

/// <summary>
/// Die Texte, die die Synchronisation anzeigt, bevor ihr erster Schritt meldet.
/// </summary>
public static class DescriptionSyncResource
{
    /// <summary>
    /// Fixed text that does not depend on any step index.
    /// </summary>
    public static string Sync => "Synchronisation";
}
