/*
 * Adds an optional reviewer role type to PrincipalInfo; null means none is set.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class PrincipalInfoWithRoleType: PrincipalInfo
    {
        public UserReviewerRoleTypeEnum? RoleType { get; set; }
    }
}
