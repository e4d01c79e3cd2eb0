/*
 * Entry point into the provisioning module: commands, with or without a result, and queries are
 * passed in and awaited asynchronously.
 */
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Application.Configuration
{
    public interface IProvisioningModule
    {
        Task<TResult> ExecuteCommand<TResult>(IProvisioningCommand<TResult> command);

        Task ExecuteCommand(IProvisioningCommand command);
        
        Task<TResult> ExecuteQuery<TResult>(IProvisioningQuery<TResult> query);
    }
}
