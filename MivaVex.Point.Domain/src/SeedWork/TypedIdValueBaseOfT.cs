namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Strongly typed id wrapping a value of type T.
    /// </summary>
    public abstract class TypedIdValueBase<T> : TypedIdValueBase
    {
        protected TypedIdValueBase(T value) : base(value)
        {
        }

        public new T Value => (T) base.Value;
    }
}
