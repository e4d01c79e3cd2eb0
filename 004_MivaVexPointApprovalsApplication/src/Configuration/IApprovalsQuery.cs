using MivaVex.Point.Application.SeedWork.Queries;

namespace MivaVex.Point.Approvals.Application.Configuration
{
    /// <summary>
    /// A query of the approvals module; IApprovalsModule executes it.
    /// </summary>
    public interface IApprovalsQuery<out TResult> : IQuery<TResult>
    {
    }
}
