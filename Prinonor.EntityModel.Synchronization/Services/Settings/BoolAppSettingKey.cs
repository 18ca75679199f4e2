/*
 * Setting key for bool values; Create(string, bool) returns this type.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public class BoolAppSettingKey : AppSettingKey
    {
        public BoolAppSettingKey(string key, bool defaultValue) : base(key, defaultValue)
        {
        }

        public override Type Type => typeof(bool);
        public override object Parse(string value)
        {
            // bool.Parse accepts "True" or "false" in any case and throws FormatException for
            // anything else.
            return bool.Parse(value);
        }
    }
}
