/*
 * Wraps a command handler so that the unit of work is committed after the handler completes. If
 * the handler throws, Commit is not reached. The wrapped handler's result is ignored and
 * Unit.Value is returned.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Infrastructure.Shared.Processing
{
    public class UnitOfWorkCommandHandlerDecorator<T> : ICommandHandler<T>
                        where T : ICommand
    {
        private readonly ICommandHandler<T> _decorated;
        private readonly IUnitOfWork _unitOfWork;

        public UnitOfWorkCommandHandlerDecorator(ICommandHandler<T> decorated, IUnitOfWork unitOfWork)
        {
            _decorated = decorated;
            _unitOfWork = unitOfWork;
        }

        public async Task<Unit> Handle(T request, CancellationToken cancellationToken)
        {
            await _decorated.Handle(request, cancellationToken);

            await _unitOfWork.Commit(cancellationToken);

            return Unit.Value;
        }
    }
}
