/*
 * Setting key for string values, built through its constructor since no Create overload takes a
 * string.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public class StringAppSettingKey : AppSettingKey
    {
        public StringAppSettingKey(string key, string defaultValue) : base(key, defaultValue)
        {
        }

        public override Type Type => typeof(string);

        public override object Parse(string value)
        {
            // The stored string is the value as it stands, so parsing cannot fail.
            return value;
        }
    }
}
