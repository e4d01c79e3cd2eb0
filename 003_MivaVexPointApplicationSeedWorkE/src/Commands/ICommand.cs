using MediatR;

namespace MivaVex.Point.Application.SeedWork.Commands
{
    /// <summary>
    /// A request that changes state and returns no result.
    /// </summary>
    public interface ICommand : IRequest
    {
    }
}
