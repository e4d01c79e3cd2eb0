/*
 * Handles a command and returns its TResult to the MediatR sender.
 */
using MediatR;

namespace MivaVex.Point.Application.SeedWork.Commands
{
    public interface ICommandHandler<in TCommand, TResult> : IRequestHandler<TCommand, TResult>
        where TCommand : ICommand<TResult>
    {
    }
}
