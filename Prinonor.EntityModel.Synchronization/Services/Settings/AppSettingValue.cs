/*
 * Pairs a setting key with its loaded value and hands the value out only under a matching type.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public class AppSettingValue
    {
        public AppSettingKey Key { get; }
        private readonly object _value;

        public AppSettingValue(AppSettingKey key, object value)
        {
            _value = value;
            Key = key;
        }

        public T GetValue<T>()
        {
            // This is a type test, not a conversion. An int value read with GetValue<long> throws,
            // and a null value fails every type test.
            if (_value is T value)
            {
                return value;
            }

            throw new InvalidOperationException($"Tried to acces key {Key} as a {typeof(T)}. That key has a different Type!");
        }
    }
}
