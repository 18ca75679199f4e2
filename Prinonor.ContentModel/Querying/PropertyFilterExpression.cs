/*
 * Holds one filter condition: a property name, a comparison value and a comparison kind. The
 * generic subclass gives typed access to the same stored value.
 */
using System.Diagnostics;

namespace Prinonor.ContentModel.Querying
{
    [DebuggerDisplay("{ToString()}")]
    public class PropertyFilterExpression
    {
        public string PropertyName { get; }
        public object Value { get; set; }
        public ValueComparisionType Type { get; set; }

        public PropertyFilterExpression(string propertyName, object value, ValueComparisionType type = ValueComparisionType.Equal)
        {
            PropertyName = propertyName;
            Value = value;
            Type = type;
        }

        /// <summary>
        /// Used by DebuggerDisplay and by Predicate.ToString.
        /// </summary>
        public override string ToString()
        {
            return $"{PropertyName} {Type} {Value}";
        }
    }

    public class PropertyFilterExpression<TValue> : PropertyFilterExpression
    {
        /// <summary>
        /// Hides the base Value but reads and writes the same storage, so a value of another type
        /// set through the base property makes this getter's cast throw.
        /// </summary>
        public new TValue Value
        {
            get { return (TValue)base.Value; }
            set { base.Value = value; }
        }

        public PropertyFilterExpression(string propertyName, TValue value, ValueComparisionType type = ValueComparisionType.Equal) : base(propertyName, value, type)
        {
        }
    }
}
