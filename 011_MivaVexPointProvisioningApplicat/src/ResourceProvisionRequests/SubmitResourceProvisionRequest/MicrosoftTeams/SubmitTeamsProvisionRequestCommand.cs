/*
 * Carries the input for requesting a new Microsoft Teams team: whether it is private, its display
 * name and description, and the Guids of the people to add as owners and members. The tenant,
 * requester and template identifiers are passed to the shared base command. A Teams-specific
 * subclass of the generic submit handler consumes it.
 */
using System;
using System.Collections.Generic;
using MediatR;
using Newtonsoft.Json;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails.PreparedObjects;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.SubmitResourceProvisionRequest.MicrosoftTeams
{
    public class SubmitTeamsProvisionRequestCommand : SubmitResourceProvisionRequestCommand
    {
        public bool IsPrivate { get; private set; }
        
        public string DisplayName { get; private set; }
        
        public string Description { get; private set; }

        public List<Guid> Owners { get; private set; }
        
        public List<Guid> Members { get; private set; }

        /// <summary>
        /// The owner and member lists are stored as the same list references the caller passed in,
        /// so later changes to those lists show up in the command.
        /// </summary>
        public SubmitTeamsProvisionRequestCommand(int tenantId, int requesterId, int templateId, bool isPrivate, string displayName, string description, List<Guid> owners, List<Guid> members) : base(tenantId, requesterId, templateId)
        {
            IsPrivate = isPrivate;
            DisplayName = displayName;
            Description = description;
            Owners = owners;
            Members = members;
        }
    }
}
