/*
 * Describes one reviewer entry on a connected site: the principal, its collaborator and SharePoint
 * admin role types, and whether policy enables it or it is blacklisted.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionsReviewerEntry
    {
        public int ConnectedSiteID { get; set; }

        public int PrincipalId { get; set; }

        public CollaboratorTypeEnum RoleBaseSecurityType { get; set; }

        public ReviewerSharePointRoleTypeEnum SharePointAdminType { get; set; }

        public bool EnabledByPolicy { get; set; }

        public bool IsBlacklisted { get; set; }
    }
}
