/*
 * The Teams form of a prepared object, carrying the owner and member lists built from a template.
 */
using System.Collections.Generic;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject;

namespace MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails.PreparedObjects
{
    public class PreparedMicrosoftTeamDto : PreparedObjectDto
    {
        public List<TeamOwnerDto> Owners { get; set; }
        public List<TeamMemberDto> Members { get; set; }
    }
}
