/*
 * Describes one typed setting: its storage key, its default value, the CLR type it holds and how
 * to parse its stored string form. Subclasses fix the type and the parsing, and the Create
 * overloads pick the bool or int subclass from the type of the default.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Services.Settings
{
    public abstract class AppSettingKey
    {
        public string Key { get; }
        public object DefaultValue { get; }

        public abstract Type Type { get; }
        
        public abstract object Parse(string value);

        protected AppSettingKey(string key, object defaultValue)
        {
            Key = key;
            DefaultValue = defaultValue;
        }

        public static AppSettingKey Create(string key, bool defaultValue) => new BoolAppSettingKey(key, defaultValue);

        public static AppSettingKey Create(string key, int defaultValue) => new IntAppSettingKey(key, defaultValue);

        public override string ToString()
        {
            // For example, a bool key named "X" with default true prints as
            // BoolAppSettingKey(Key=X, Type=System.Boolean, DefaultValue=True).
            return $"{GetType().Name}({nameof(Key)}={Key}, {nameof(Type)}={Type}, {nameof(DefaultValue)}={DefaultValue})";
        }
    }
}
