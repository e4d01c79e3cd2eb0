/*
 * Holds the JSON body of the team provisioning endpoint, whose controller copies every property
 * unchanged into SubmitTeamsProvisionRequestCommand.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Application.Provisioning
{
    public class ProvisionMicrosoftTeamRequest
    {
        public int TemplateId { get; set; }
        public bool IsPrivate { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public List<Guid> Owners { get; set; }
        public List<Guid> Members { get; set; }
    }
}
