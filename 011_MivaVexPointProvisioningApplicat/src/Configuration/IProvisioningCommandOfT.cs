using MivaVex.Point.Application.SeedWork.Commands;

namespace MivaVex.Point.Provisioning.Application.Configuration
{
    /// <summary>
    /// A command of the provisioning module that returns a TResult; IProvisioningModule executes
    /// it.
    /// </summary>
    public interface IProvisioningCommand<out TResult> : ICommand<TResult>
    {
    }
}
