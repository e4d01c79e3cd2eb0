using MivaVex.Point.Application.SeedWork.Commands;

namespace MivaVex.Point.Provisioning.Application.Configuration
{
    /// <summary>
    /// A command of the provisioning module without a result; IProvisioningModule executes it.
    /// </summary>
    public interface IProvisioningCommand : ICommand
    {
    }
}
