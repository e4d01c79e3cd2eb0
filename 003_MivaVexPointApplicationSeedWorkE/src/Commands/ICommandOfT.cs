using MediatR;

namespace MivaVex.Point.Application.SeedWork.Commands
{
    /// <summary>
    /// A request that changes state and returns a result, such as the id of what it created.
    /// </summary>
    public interface ICommand<out TResult> : IRequest<TResult>
    {
    }
}
