/*
 * Internal command with no result that names the provision request to reject by id. It sets the
 * inherited ConcurrencyErrorsSupportedRetries to 2.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Application.Configuration;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.MarkAsRejected
{
    internal class MarkAsRejectedCommand : CommandBase, IProvisioningCommand
    {
        public int RequestId { get; private set; }

        public MarkAsRejectedCommand(int requestId)
        {
            ConcurrencyErrorsSupportedRetries = 2;
            RequestId = requestId;
        }
    }
}
