/*
 * Wraps a domain event notification handler: after the wrapped handler finishes, it dispatches
 * whatever domain events the unit of work's Tracker holds. If the wrapped handler throws, the
 * dispatch step is skipped. The unit of work and dispatcher are injected alongside the wrapped
 * handler.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Infrastructure.Shared.Domain;

namespace MivaVex.Point.Infrastructure.Shared.Processing
{
    public class DomainEventsDispatcherNotificationHandlerDecorator<T> : INotificationHandler<T>
                            where T :  IDomainEvent
    {
        private readonly INotificationHandler<T> _decorated;
        private readonly UnitOfWork _unitOfWork;
        private readonly IDomainEventsDispatcher _domainEventsDispatcher;

        public DomainEventsDispatcherNotificationHandlerDecorator(UnitOfWork unitOfWork, IDomainEventsDispatcher domainEventsDispatcher, INotificationHandler<T> decorated)
        {
            _unitOfWork = unitOfWork;
            _domainEventsDispatcher = domainEventsDispatcher;
            _decorated = decorated;
        }

        public async Task Handle(T notification, CancellationToken cancellationToken)
        {
            await _decorated.Handle(notification, cancellationToken);

            await _domainEventsDispatcher.DispatchEvents(_unitOfWork.Tracker);
        }
    }
}
