/*
 * A pipeline step that, for commands only, opens an integration event scope on the PointDbContext,
 * runs the rest of the pipeline, and then publishes the events collected in that scope to the
 * event bus. The outermost command owns the scope: a nested command finds the scope already open
 * and simply runs, so events are published once.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.IntegrationEvents;

namespace MivaVex.Point.Infrastructure.Shared.Processing
{
    internal class IntegrationEventBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    {
        private readonly PointDbContext _dbContext;
        private readonly IIntegrationEventPublisher _integrationEventPublisher;

        public IntegrationEventBehavior(
            PointDbContext dbContext,
            IIntegrationEventPublisher integrationEventPublisher)
        {
            _dbContext = dbContext;
            _integrationEventPublisher = integrationEventPublisher;
        }

        public async Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            if (!(request is ICommand || request is ICommand<TResponse>))
            {
                return await next();
            }

            if (_dbContext.IntegrationEventsScope.HasValue)
            {
                return await next();
            }

            // Publishing happens only after next returns. If the handler or the publishing throws,
            // finally still ends the scope, so the context is not left with one open.
            _dbContext.StartIntegrationEventsScope();

            try
            {
                var response = await next();

                await _integrationEventPublisher.PublishEventsToEventBus(_dbContext.IntegrationEventsScope.Value);

                return response;
            }
            finally
            {
                _dbContext.EndIntegrationEventsScope();
            }
        }
    }
}
