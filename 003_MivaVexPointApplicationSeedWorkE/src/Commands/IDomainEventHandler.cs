using MediatR;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Application.SeedWork.Commands
{
    /// <summary>
    /// Handles a domain event inside the module that raised it.
    /// </summary>
    public interface IDomainEventHandler<in TDomainEvent> : INotificationHandler<TDomainEvent>
        where TDomainEvent : IDomainEvent
    {
    }
}
