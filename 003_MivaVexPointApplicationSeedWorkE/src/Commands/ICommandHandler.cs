/*
 * Handles a command without a result; MediatR sees its result as Unit.
 */
using MediatR;

namespace MivaVex.Point.Application.SeedWork.Commands
{
    public interface ICommandHandler<in TCommand> : IRequestHandler<TCommand, Unit>
        where TCommand : ICommand
    {
    }
}
