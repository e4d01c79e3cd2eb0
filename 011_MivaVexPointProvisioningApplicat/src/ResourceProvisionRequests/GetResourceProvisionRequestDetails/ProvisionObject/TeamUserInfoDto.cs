/*
 * User info shared by team members and owners: a Guid id, a display name and an int principal id.
 */
using System;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject
{
    public class TeamUserInfoDto
    {
        public Guid Id { get; set; }
        public string DisplayName { get; set; }
        public int PrincipalId { get; set; }
    }
}
