/*
 * Internal command with no result that names the provision request to provision. Unlike the
 * cancel, approve and reject commands, it does not set ConcurrencyErrorsSupportedRetries.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Application.Configuration;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.ProvisionResource
{
    internal class ProvisionResourceCommand : CommandBase, IProvisioningCommand
    {
        public int RequestId { get; private set; }

        public ProvisionResourceCommand(int requestId)
        {
            
            RequestId = requestId;
        }
    }
}
