/*
 * Declares the settings keys known at this level; there is one, the periodic sync interval in
 * minutes.
 */
namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    /// <summary>
    /// Describes app settings keys known from EntityModel.Synchronization level
    /// </summary>
    public static class AppSettingsKeys
    {
        private const int DefaultPeriodicSyncInterval = 30;

        public static class Synchronisation
        {
            /// <summary>
            /// The key name joins the two nameof strings into
            /// "SynchronisationPeriodicSyncIntervalInMinutes" and is created with the value 30.
            /// </summary>
            public static readonly AppSettingKey PeriodicSyncIntervalInMinutes = AppSettingKey.Create(nameof(Synchronisation) + nameof(PeriodicSyncIntervalInMinutes), DefaultPeriodicSyncInterval); 
        }
    }
}
