/*
 * Attaches a fixed string to a field, such as an enum member; only fields accept it.
 */
using System;

namespace Prinonor.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumStringValueAttribute : Attribute
    {
        public string Value { get; }

        public EnumStringValueAttribute(string value)
        {
            Value = value;
        }
    }
}
