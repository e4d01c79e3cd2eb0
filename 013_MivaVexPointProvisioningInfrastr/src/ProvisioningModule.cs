/*
 * Acts as the entry point for provisioning commands and queries. Each public method forwards its
 * argument unchanged to the executeCommand or executeQuery helper of ApplicationModuleBase and
 * returns that helper's task. The base class is built with the Unity container.
 */
namespace MivaVex.Point.Provisioning.Infrastructure
{
    using Application;
    using Application.Configuration;
    using Point.Infrastructure.Shared;
    using System.Threading.Tasks;
    using Unity;

    internal class ProvisioningModule : ApplicationModuleBase, IProvisioningModule
    {
        public ProvisioningModule(IUnityContainer container)
            : base(container)
        {
        }

        public Task<TResult> ExecuteCommand<TResult>(IProvisioningCommand<TResult> command)
        {
            return executeCommand(command);
        }

        public Task ExecuteCommand(IProvisioningCommand command)
        {
            return executeCommand(command);
        }

        public Task<TResult> ExecuteQuery<TResult>(IProvisioningQuery<TResult> query)
        {
            return executeQuery(query);
        }
    }
}
