/*
 * Details of a requested Microsoft Teams team, held as the ProvisionObject of a details DTO. It
 * lists members and owners separately as user info entries.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject
{
    public class MicrosoftTeamDto : ProvisionObjectBaseDto
    {
        public string Name { get; set; }
        public string TemplateName { get; set; }
        public string Description { get; set; }
        public bool IsPrivate { get; set; }
        public List<TeamMemberDto> Members { get; set; }
        public List<TeamOwnerDto> Owners { get; set; }
    }
}
