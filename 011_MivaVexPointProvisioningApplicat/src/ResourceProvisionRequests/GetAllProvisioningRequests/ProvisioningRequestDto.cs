/*
 * Flat read model for one entry in a tenant's list of provision requests. It carries the request's
 * type, state, names, requester, approval principals and dates.
 */
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using System;
using System.Collections.Generic;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetAllProvisioningRequests
{
    public class ProvisioningRequestDto
    {
        public int Id { get; set; } 
        public ResourceProvisionTypeEnum ResourceType { get; set; }
        public string Name { get; set; }
        public ResourceProvisionStateEnum State { get; set; }
        public string ErrorMessage { get; set; }
        public string TemplateName { get; set; }
        public DateTime RequestedDate { get; set; }
        public int RequestedById { get; set; }
        /// <summary>
        /// Plain int ids, one per entry.
        /// </summary>
        public IEnumerable<int> ApprovalRequestedFrom { get; set; }
        /// <summary>
        /// This is nullable, so a request may have no resolution date at all.
        /// </summary>
        public DateTime? ResolvedOn { get; set; }
    }
}
