/*
 * Entity record of a role assignment for a principal, holding principal type, role and whether it
 * was an assignment, which defaults to true. FailedToEnsure starts false and
 * MaximumNumberOfUsersForLicenseExceeded is set false explicitly; both change only when a caller
 * assigns them.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.UserActions
{
    [TypeScript]
    public class ChangePointRoleAssignmentResultDTO : EntityDTO
    {
        public PrincipalTypeEnum PrincipalType { get; set; }
        public PointRBSDefaultRolesEnum Role { get; set; }
        public bool IsAssignmentAction { get; set; }
        public bool FailedToEnsure { get; set; }
        public bool MaximumNumberOfUsersForLicenseExceeded { get; set; }

        public ChangePointRoleAssignmentResultDTO(int id, string displayName, int index, PrincipalTypeEnum principalType, PointRBSDefaultRolesEnum role, bool isAssignmentAction = true) : base(id, displayName, index)
        {
            PrincipalType = principalType;
            Role = role;
            IsAssignmentAction = isAssignmentAction;
            MaximumNumberOfUsersForLicenseExceeded = false;
        }
    }
}
