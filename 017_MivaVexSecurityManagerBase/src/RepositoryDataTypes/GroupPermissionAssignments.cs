using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// One flattened membership row: PrincipalID belongs to group ParentID, which is itself, or
    /// through a chain of groups, a member or owner of the root group RootParentID.
    /// </summary>
    public class GroupPermissionAssignments
    {
        public int PrincipalID { get; set; }
        public int PrincipalTypeID { get; set; }
        public int ParentID { get; set; }
        public int ParentPrincipalTypeID { get; set; }
        public int RootParentID { get; set; }
        public string Name { get; set; }
        public UnifiedGroupMemberTypeEnum RoleType { get; set; }
        public List<GroupPermissionAssignmentsDetails> DetailsComplex { get; set; }
    }
}
