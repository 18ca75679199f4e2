/*
 * Loads typed setting values for the current user from the AppSettings table, reached through the
 * user connection's sync-state entity manager. Each requested key is matched against the stored
 * rows by its Key string. A matching row whose implied type equals the key's Type is parsed
 * through the key. Otherwise the key's default is used, and a type mismatch is logged as a
 * warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public class AppSettingsService : IAppSettingsService
    {
        private readonly IUserService _userService;

        // We handle settings per user,
        // as another user can be logged in and the keys could collide

        public AppSettingsService(IUserService userService)
        {
            _userService = userService;
        }

        public async Task<List<AppSettingValue>> GetSettingsForKeys(IEnumerable<AppSettingKey> keys, bool returnDefaultValues = false)
        {
            // keys is enumerated here and again in the loop below. A lazily built sequence is
            // therefore evaluated twice.
            var keyList = keys.Select(k => k.Key).ToList();
            var userConnection = await _userService.GetUserConnection().AnyContext();
            var settings = await userConnection.SyncStateEntityManager
                .RepositoryFor<AppSettings>()
                .Query()
                .Where(it => keyList.Contains(it.Key))
                .Fetch().AnyContext();
            // The result has one entry per requested key, in input order, including keys with no
            // stored row. A key listed twice yields two entries.
            var returnValues = new List<AppSettingValue>(keyList.Count);
            foreach (var key in keys)
            {
                // If several rows share a key, the first fetched row wins.
                var setting = settings.FirstOrDefault(s => s.Key == key.Key);
                var value = GetSettingsValue(key, setting);
                returnValues.Add(new AppSettingValue(key, value));
            }

            return returnValues;
        }

        public async Task<AppSettingValue> Get(AppSettingKey key)
        {
            var userConnection = await _userService.GetUserConnection().AnyContext();
            var setting = (await userConnection.SyncStateEntityManager
                .RepositoryFor<AppSettings>()
                .Query()
                .Where(it => it.Key == key.Key)
                .Fetch().AnyContext()).FirstOrDefault();

            var value = GetSettingsValue(key, setting);
            return new AppSettingValue(key, value);
        }

        /// <summary>
        /// For example, a stored row implying bool read through an int key is logged and answered
        /// with the int key's default. A matching type whose string fails to parse lets the
        /// exception from Parse escape to the caller.
        /// </summary>
        private static object GetSettingsValue(AppSettingKey key, AppSettings setting)
        {
            if (setting != null)
            {
                var type = setting.GetSettingsType();
                if (type == key.Type)
                {
                    return key.Parse(setting.Value);
                }

                Logger.Warning($"Tried to load {setting} for {key} but the types did not match! Implied Type of settings was {type}.");
            }

            return key.DefaultValue;
        }
    }
}
