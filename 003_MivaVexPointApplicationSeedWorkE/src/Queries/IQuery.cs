using MediatR;

namespace MivaVex.Point.Application.SeedWork.Queries
{
    /// <summary>
    /// A request that reads and returns a TResult without changing state.
    /// </summary>
    public interface IQuery<out TResult> : IRequest<TResult>
    {
    }
}
