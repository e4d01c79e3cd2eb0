/*
 * Links a principal to a site together with the reviewer role type it holds there.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    public class SiteCollaborator
    {
        public int SiteId { get; set; }

        public int PrincipalId { get; set; }

        public UserReviewerRoleTypeEnum RoleType { get; set; }
    }
}
