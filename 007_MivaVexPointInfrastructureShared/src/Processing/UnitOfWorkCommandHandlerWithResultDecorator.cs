/*
 * Wraps a command handler that returns a result: it runs the handler, commits the unit of work,
 * and only then hands back the result.
 */
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Domain.SeedWork;
using MediatR;

namespace MivaVex.Point.Infrastructure.Shared.Processing
{
    public class UnitOfWorkCommandHandlerWithResultDecorator <T, TResult> : ICommandHandler<T, TResult>
        where T : ICommand<TResult>
    {
        private readonly ICommandHandler<T, TResult> _decorated;
        private readonly IUnitOfWork _unitOfWork;

        public UnitOfWorkCommandHandlerWithResultDecorator(ICommandHandler<T,TResult> decorated, IUnitOfWork unitOfWork)
        {
            _decorated = decorated;
            _unitOfWork = unitOfWork;
        }

        public async Task<TResult> Handle(T request, CancellationToken cancellationToken)
        {
            // If the handler throws, Commit is never reached.
            var result = await _decorated.Handle(request, cancellationToken);

            // Committing after the handler covers everything it changed; if Commit throws, the
            // result is discarded and the exception propagates.
            await _unitOfWork.Commit(cancellationToken);

            return result;
        }
    }
}
