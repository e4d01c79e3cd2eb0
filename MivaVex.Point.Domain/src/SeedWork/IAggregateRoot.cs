namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Root of an aggregate: loaded, tracked and saved as one unit under its id.
    /// </summary>
    public interface IAggregateRoot : IDomainEventsContainer
    {
        TypedIdValueBase Id { get; }
    }
}
