/*
 * A synchronized key/value setting whose value is stored as text, with a type tag that
 * GetSettingsType maps to bool, double, int or string.
 */
using Prinonor.Common.ObjectModel;
using Prinonor.ContentModel;
using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.Models.Database.User
{
    [EntitySchemaVersion(1)]
    public class AppSettings : SyncEntity
    {
        [JsonProperty("key", Required = Required.Always)]
        public string Key { get; set; }

        [JsonProperty("value", Required = Required.Always)]
        public string Value { get; set; }

        /// <summary>
        /// String, bool, integer, double
        /// </summary>
        [JsonProperty("type", Required = Required.Always)]
        public string AppSettingsType { get; set; }

        public override string ToString()
        {
            // Prints the key and type before the value, and leaves out the id and version shown by
            // the base class.
            return "AppSettings(Key=" + Key + ", AppSettingsType=" + AppSettingsType + ", Value=" + Value + ")";
        }
    }

    public static class AppSettingsExtensions
    {
        public static System.Type GetSettingsType(this AppSettings appSettings)
        {
            // The tag is lowercased and null counts as empty, so "Bool" gives bool, while null, ""
            // or an unknown tag such as "float" falls through to string.
            switch((appSettings.AppSettingsType ?? "").ToLower())
            {
                case "bool":
                    return typeof(bool);
                case "double":
                    return typeof(double);
                case "integer":
                    return typeof(int);
                case "string":
                default:
                    return typeof(string);
            }
        }
    }
}
