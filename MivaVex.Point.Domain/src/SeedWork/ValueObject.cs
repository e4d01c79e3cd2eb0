using System.Collections.Generic;
using System.Linq;

namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Base for value objects: two instances of the same type are equal when their equality
    /// components are equal one by one, in order.
    /// </summary>
    public abstract class ValueObject
    {
        protected abstract IEnumerable<object> GetEqualityComponents();

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (obj == null || obj.GetType() != GetType())
                return false;

            return GetEqualityComponents().SequenceEqual(((ValueObject) obj).GetEqualityComponents());
        }

        public override int GetHashCode()
        {
            return CombineHashCodes(GetEqualityComponents());
        }

        internal static int CombineHashCodes(IEnumerable<object> components)
        {
            unchecked
            {
                return components.Aggregate(17, (hash, component) => hash * 23 + (component?.GetHashCode() ?? 0));
            }
        }
    }
}
