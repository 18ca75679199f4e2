/*
 * Checks types by reflection and looks up properties, throwing ArgumentException instead of
 * returning false or null so callers can validate once up front. The three comparable checks all
 * funnel into the TypeInfo overload, and the generic property lookup funnels into the Type
 * overload.
 */
using System;
using System.Reflection;
using Prinonor.Common;

namespace Prinonor.ContentModel
{
    public static class Reflection
    {
        public static void EnsureImplementsComparable(PropertyInfo property)
        {
            SimpleContracts.RequiresNotNull(property, nameof(property));
            EnsureImplementsComparable(property.PropertyType.GetTypeInfo());
        }

        public static void EnsureImplementsComparable(Type type)
        {
            SimpleContracts.RequiresNotNull(type, nameof(type));
            EnsureImplementsComparable(type.GetTypeInfo());
        }
        
        /// <summary>
        /// Only the non-generic IComparable counts, so a type that implements just
        /// IComparable&lt;T&gt; fails this check and throws.
        /// </summary>
        public static void EnsureImplementsComparable(TypeInfo type)
        {
            SimpleContracts.RequiresNotNull(type, nameof(type));

            var interfaceType = typeof(IComparable).GetTypeInfo();
            var isComparable = interfaceType.IsAssignableFrom(type);
            if (isComparable) return;
            throw new ArgumentException("The type " + type.FullName + " does not implement IComparable");
        }

        [Obsolete]
        public static PropertyInfo GetPropertySafe<T>(string name)
        {
            return GetPropertySafe(typeof(T), name);
        }

        public static PropertyInfo GetPropertySafe(Type type, string name)
        {
            SimpleContracts.RequiresNotNull(type, nameof(type));
            SimpleContracts.RequiresNotNull(name, nameof(name));
            
            var property = type.GetRuntimeProperty(name);
            if (property == null)
            {
                // A missing property becomes an exception here, so the returned value is never
                // null.
                throw new ArgumentException($"Unable to find a property {name} in type {type.FullName}");
            }
            return property;
        }
        
        public static bool IsStringEnumerable(Type type)
        {
            SimpleContracts.RequiresNotNull(type, nameof(type));

            // True for string[] or List<string>, but false for string itself, which is
            // IEnumerable<char>.
            return typeof(System.Collections.Generic.IEnumerable<string>).GetTypeInfo()
                .IsAssignableFrom(type.GetTypeInfo());
        }
    }
}
