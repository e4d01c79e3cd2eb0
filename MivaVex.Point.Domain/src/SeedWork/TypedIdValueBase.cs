using System.Collections.Generic;

namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Strongly typed id. Ids are equal when they are of the same type and wrap equal values.
    /// </summary>
    public abstract class TypedIdValueBase : ValueObject
    {
        protected TypedIdValueBase(object value)
        {
            Value = value;
        }

        public object Value { get; }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Value;
        }

        public override string ToString()
        {
            return Value?.ToString();
        }
    }
}
