using System;
using System.Reflection;

namespace Prinonor.Common.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Das Attribut des Typs (geerbt eingeschlossen), oder null, wenn er keins trägt.
        /// </summary>
        public static TAttribute FindAttribute<TAttribute>(this Type type) where TAttribute : Attribute
        {
            // Uses inherited attributes too, and throws AmbiguousMatchException if more than one
            // matching attribute is found.
            return type.GetTypeInfo().GetCustomAttribute<TAttribute>();
        }
    }
}
