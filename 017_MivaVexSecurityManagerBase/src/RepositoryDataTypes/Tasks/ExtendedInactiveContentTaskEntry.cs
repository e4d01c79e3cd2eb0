using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    /// <summary>
    /// An inactive content review task with what its emails and reports need: the tenant, the
    /// user it is assigned to and the kind of resource under review.
    /// </summary>
    public class ExtendedInactiveContentTaskEntry : InactiveContentTaskDbReturn
    {
        public int TaskId { get; set; }
        public int TenantId { get; set; }
        public int SiteReviewId { get; set; }
        public Guid TenantGuid { get; set; }
        public SiteTypeEnum ResourceType { get; set; }
        public string AssignedToUserDisplayName { get; set; }
        public string AssignedToUserEmail { get; set; }
    }
}
