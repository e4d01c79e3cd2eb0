/*
 * Declares operations that change permissions on sites. They grant and remove access, remove
 * users, sharing links and SharePoint groups, change site administrators and sharing settings, and
 * copy permissions. Each operation takes its own DTO and an IProgressNotifier for reporting
 * progress. ManagePrincipalPermissions has two overloads: an awaitable one taking a DTO, and a
 * synchronous one that returns bool and also takes crawling event args. Instances come from
 * IPermissionsServiceFactory, which takes an authentication context and a security context.
 */
using MivaVex.SecurityManager.Application.DTOs;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Permissions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Notifier.DTO.SharePointGroupActions;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IPermissionsService
    {
        Task ManagePrincipalPermissions(ManagePrincipalPermissionsDTO managePermissionsInfo, IProgressNotifier progressNotifier);

        /** Actions called from crawler **/

        bool ManagePrincipalPermissions(PrincipalPermissionsInfo actionInfo, IProgressNotifier progressNotifier, SpObjectCrawlingEventArgs args);

        Task GrantAccess(GrantAccessDTO grantAccessDTO, IProgressNotifier progressNotifier);

        Task RemovePrincipalPermissions(RemoveAccessDTO removeAccessDTO, IProgressNotifier progressNotifier);

        Task RemoveUserFromSite(RemoveUserFromSiteDTO removeUserFromSiteDTO, IProgressNotifier progressNotifier);

        Task RemoveSharingLinks(SharingLinksActionDTO sharingLinksDTO, IProgressNotifier progressNotifier);

        Task RemoveUserFromSpecificSharingLink(RemoveUserFromSpecificSharingLinkDTO selectedUsersDto, IProgressNotifier progressNotifier);

        Task DeleteSharePointGroupsFromSite(DeleteSharePointGroupsDTO selectedSharePointGroupsDto, IProgressNotifier progressNotifier);

        Task RemovePrincipalsFromSharePointGroup(ChangeSharePointGroupMembershipActionDTO sharePointGroupMembershipData, IProgressNotifier progressNotifier);
        /// <summary>
        /// Unlike the other awaitable actions here, this one yields a bool result rather than only
        /// completion.
        /// </summary>
        Task<bool> AddRemoveAdminsFromSite(AddRemoveAdminsDTO addRemoveData, IProgressNotifier progressNotifier);
        Task ChangeSiteAdministrators(ChangeAdministratorsDTO changeAdministratorsInfo, IProgressNotifier progressNotifier);
        Task ChangeSiteSharingSettings(ChangeSharingSettingsDTO sharingSettingsInfo, IProgressNotifier progressNotifier);

        Task CopyPermissions(CopyPermissionsDTO copyPermissionsDTO, IProgressNotifier progressNotifier);
    }
}
