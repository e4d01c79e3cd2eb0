/*
 * Plain holder for what a requester submits to ask for a team: tenant, requester and template ids,
 * privacy, a root name, a description, and owner and member user ids. The constructor stores every
 * value as given, with no checks, so null lists or an empty name are accepted here.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams
{
    public class MicrosoftTeamUserInput
    {
        public int TenantId { get; private set; }
        public int RequesterId { get; private set; }
        public int TemplateId { get; private set; }
        public bool IsPrivate { get; private set; }
        public string RootName { get; private set; }
        public string Description { get; private set; }
        public List<Guid> Owners { get; private set; }
        public List<Guid> Members { get; private set; }

        public MicrosoftTeamUserInput(int tenantId, 
                                      int requesterId, 
                                      int templateId, 
                                      bool isPrivate,
                                      string rootName, 
                                      string description, 
                                      List<Guid> owners, 
                                      List<Guid> members)
        {
            TenantId = tenantId;
            RequesterId = requesterId;
            TemplateId = templateId;
            IsPrivate = isPrivate;
            RootName = rootName;
            Description = description;
            Owners = owners;
            Members = members;
        }
    }
}
