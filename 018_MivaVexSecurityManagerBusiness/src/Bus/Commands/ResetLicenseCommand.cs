/*
 * Defines a service bus command that adds only a fixed Name and the base constructor.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Business.Bus.Commands
{
    public class ResetLicenseCommand : ServiceBusCommand
    {
        public override string Name { get; } = "ResetLicenseCommand ";

        public ResetLicenseCommand() : base()
        {
        }
    }
}
