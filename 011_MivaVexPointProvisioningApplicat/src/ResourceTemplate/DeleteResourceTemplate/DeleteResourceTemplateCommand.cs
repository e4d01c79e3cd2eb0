/*
 * Asks for one tenant's resource template to be deleted. The constructor sets the inherited
 * ConcurrencyErrorsSupportedRetries to 2, which the submit and publish commands do not set.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Application.Configuration;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.DeleteResourceTemplate
{
    public class DeleteResourceTemplateCommand : CommandBase, IProvisioningCommand
    {
        public int TenantId { get; }
        public int ResourceTemplateId { get; }

        public DeleteResourceTemplateCommand(int tenantId, int resourceTemplateId)
        {
            ConcurrencyErrorsSupportedRetries = 2;
            TenantId = tenantId;
            ResourceTemplateId = resourceTemplateId;
        }
    }
}
