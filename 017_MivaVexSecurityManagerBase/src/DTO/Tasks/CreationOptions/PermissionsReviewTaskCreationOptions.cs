/*
 * Options for creating permissions review tasks: the constructor fixes the review id, while
 * SiteIds and the inherited TenantId are set afterwards.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions
{
    public class PermissionsReviewTaskCreationOptions : BaseTaskCreationOptions
    {
        public IEnumerable<int> SiteIds { get; set; }

        public int PermissionReviewId { get; }

        public PermissionsReviewTaskCreationOptions(int permissionReviewId)
        {
            PermissionReviewId = permissionReviewId;
        }
    }
}
