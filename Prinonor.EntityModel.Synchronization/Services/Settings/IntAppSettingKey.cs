/*
 * Setting key for int values; Create(string, int) returns this type.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public class IntAppSettingKey : AppSettingKey
    {
        public IntAppSettingKey(string key, int defaultValue) : base(key, defaultValue)
        {
        }

        public override Type Type => typeof(int);
        public override object Parse(string value)
        {
            // int.Parse throws FormatException for non-numeric text and OverflowException outside
            // the Int32 range.
            return int.Parse(value);
        }
    }
}
