using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    /// <summary>
    /// What the repository needs to create the tasks of a permissions review: the sites and the
    /// collaborator roles whose holders review them.
    /// </summary>
    public class CreatePermissionReviewEntry
    {
        public int TenantId { get; set; }
        public int PermissionReviewId { get; set; }
        public List<int> SiteIds { get; set; }
        public CollaboratorTypeEnum[] RoleTypes { get; set; }
    }
}
