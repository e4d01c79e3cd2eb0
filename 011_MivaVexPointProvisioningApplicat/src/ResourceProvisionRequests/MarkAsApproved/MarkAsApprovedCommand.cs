/*
 * Public command with no result that names the provision request to approve by id. It sets the
 * inherited ConcurrencyErrorsSupportedRetries to 2.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Application.Configuration;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.MarkAsApproved
{
    public class MarkAsApprovedCommand : CommandBase, IProvisioningCommand
    {
        public int RequestId { get; private set; }

        public MarkAsApprovedCommand(int requestId)
        {
            ConcurrencyErrorsSupportedRetries = 2;
            RequestId = requestId;
        }
    }
}
