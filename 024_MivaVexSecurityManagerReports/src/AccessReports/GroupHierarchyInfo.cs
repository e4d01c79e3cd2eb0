/*
 * Plain property bag with no behaviour of its own, carrying one row of group hierarchy data for
 * access reports, from how access was given to group, role and link identifiers.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.UserActions;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;

namespace MivaVex.SecurityManager.Reports.AccessReports
{
    public class GroupHierarchyInfo
    {
        public bool IsDirectlyGiven { get; set; }
        /// <summary>
        /// Nullable, unlike PermissionPrincipalType below, so an unset value stays distinct from
        /// every enum member.
        /// </summary>
        public PrincipalTypeEnum? PrincipalType { get; set; }

        public string GivenThrough { get; set; }

        public string Details { get; set; }

        public List<DetailsComplex> DetailsComplex { get; set; }

        public string AccessType { get; set; }
        
        public int SortOrder { get; set; }

        public int GroupId { get; set; }
        /// <summary>
        /// Typed as IEnumerable, so a lazy query assigned here runs again on each enumeration.
        /// </summary>
        public IEnumerable<int> PermissionRoleIDs { get; set; }

        public string GroupName { get; set; }
        public PrincipalTypeEnum PermissionPrincipalType { get; set; }

        public int? LinkType { get; set; }

        public UnifiedGroupMemberTypeEnum RoleType { get; set; }
        public UserAccessGivenThroughEnum GivenThroughType { get; set; }
    }
}
