/*
 * Reads app setting values by key, singly or in batches; the batch call can optionally include
 * default values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public interface IAppSettingsService
    {
        Task<List<AppSettingValue>> GetSettingsForKeys(IEnumerable<AppSettingKey> keys, bool returnDefaultValues = false);
        Task<AppSettingValue> Get(AppSettingKey key);
    }
}
