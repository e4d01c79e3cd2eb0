/*
 * Details of one provision request: its type, its state and a ProvisionObject. The ProvisionObject
 * is typed as the abstract base, so it can hold any derived details class such as
 * MicrosoftTeamDto.
 */
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails
{
    public class ResourceProvisionRequestDetailsDto
    {
        public ProvisionObjectBaseDto ProvisionObject { get; set; }
        public ResourceProvisionTypeEnum ProvisionRequestType { get; set; }
        public ResourceProvisionStateEnum State { get; set; }
    }
}
