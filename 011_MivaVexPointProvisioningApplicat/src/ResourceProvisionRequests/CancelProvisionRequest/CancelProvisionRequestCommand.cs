/*
 * Internal command with no result that names the provision request to cancel by its int id. It
 * sets the inherited ConcurrencyErrorsSupportedRetries to 2 before storing the id.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Provisioning.Application.Configuration;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.CancelProvisionRequest
{
    internal class CancelProvisionRequestCommand : CommandBase, IProvisioningCommand
    {
        public int RequestId { get; private set; }

        public CancelProvisionRequestCommand(int requestId)
        {
            ConcurrencyErrorsSupportedRetries = 2;
            RequestId = requestId;
        }
    }
}
