/*
 * Entry point that runs approvals commands, with or without a result, and approvals queries, and
 * returns their outcomes asynchronously.
 */
using System.Threading.Tasks;

namespace MivaVex.Point.Approvals.Application.Configuration
{
    public interface IApprovalsModule
    {
        Task<TResult> ExecuteCommand<TResult>(IApprovalsCommand<TResult> command);
        Task ExecuteCommand(IApprovalsCommand command);
        Task<TResult> ExecuteQuery<TResult>(IApprovalsQuery<TResult> query);
    }
}
