using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Application.SeedWork.IntegrationEvents
{
    /// <summary>
    /// Integration event made from a domain event of type TDomainEvent. The parameterless
    /// constructor is for deserialization.
    /// </summary>
    public abstract class IntegrationEvent<TDomainEvent> : IntegrationEvent
        where TDomainEvent : IDomainEvent
    {
        protected IntegrationEvent()
        {
        }

        protected IntegrationEvent(TDomainEvent domainEvent) : base(domainEvent)
        {
        }
    }
}
