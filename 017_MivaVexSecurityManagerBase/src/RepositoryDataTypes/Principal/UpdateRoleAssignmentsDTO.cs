/*
 * Identifies one role assignment by SharePointObjectGuid, PrincipalSharePointID and RoleSPID.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class UpdateRoleAssignmentsDTO
    {
        public Guid SharePointObjectGuid { get; set; }
        public int PrincipalSharePointID { get; set; }
        public int RoleSPID { get; set; }
    }
}
