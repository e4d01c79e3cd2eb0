/*
 * Exposes the ids a user holds permissions over, together with that user's role permissions. Both
 * are taken from PointUserSubordinates at construction.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Users
{
    [TypeScript]
    public class UserSubordinatesDTO
    {
        /// <summary>
        /// This is the only constructor; both properties are read-only, and a null argument throws
        /// NullReferenceException.
        /// </summary>
        public UserSubordinatesDTO(PointUserSubordinates userSubordinates)
        {
            UserIds = userSubordinates.DatabaseIdsWithPermissions;
            PointRolePermissions = userSubordinates.PointRolePermissions;
        }

        [TypeScriptIsNullable]
        public IEnumerable<int> UserIds { get; }

        public PointRBSBasePermissionsEnum PointRolePermissions { get; }
    }
}
