/*
 * Carries the inputs of a permission-management action: the target object's identity and title,
 * the chosen roles, principals and SharePoint groups, and the kind of action to apply. Its lists
 * stay null until they are set.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.Enums.UserActions;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Business.Services.Models
{
    public class PrincipalPermissionsInfo
    {
        public ClientObjectIdentity Identity { get; set; }

        public List<SharePointSiteRolesDto> SelectedPermissions { get; set; }

        public List<PrincipalInfo> SelectedPrincipals { get; set; }

        public List<GroupInfo> SelectedSpGroups { get; set; }

        public ManageUserPermissionsActionEnum ActionType { get; set; }

        public string SharePointObjectTitle { get; set; }
    }
}
