/*
 * Exposes the approvals module's command and query entry points, each passing its argument
 * unchanged to the executeCommand or executeQuery it inherits from ApplicationModuleBase, which is
 * built over the given Unity container.
 */
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Infrastructure.Shared;
using Unity;

namespace MivaVex.Point.Approvals.Infrastructure
{
    internal class ApprovalsModule: ApplicationModuleBase, IApprovalsModule
    {
        public ApprovalsModule(IUnityContainer container) : base(container) { }

        public Task<TResult> ExecuteCommand<TResult>(IApprovalsCommand<TResult> command) => executeCommand(command);
        public Task ExecuteCommand(IApprovalsCommand command) => executeCommand(command);
        public Task<TResult> ExecuteQuery<TResult>(IApprovalsQuery<TResult> query) => executeQuery(query);
    }
}
