/*
 * Reads tenant-wide directory data through Microsoft Graph types and changes user accounts: sites,
 * roles and their members, users, deleted users, licenses, SKUs, organization info and photos. The
 * license map of deleted users is returned synchronously, and all tenant users arrive through a
 * dataflow block of pages. It inherits the root URL and report queries of IGraphLoaderBase.
 */
using Microsoft.Graph;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    public interface ITenantGraphLoader : IGraphLoaderBase
    {
        Task<IEnumerable<SiteDetailsEntry>> GetSiteDetails(string sharePointRootUrl = null);

        Task<BuiltInRolesMemberships> CheckCurrentUserMemberships();

        Task<Dictionary<DirectoryRole, List<IMsGraphGroupMember>>> GetDirectoryRolesAndMembersAsync();
        /// <summary>
        /// Returns a source block instead of a task: consumers link to it and receive each page of
        /// users as it is produced.
        /// </summary>
        ISourceBlock<IGraphServiceUsersCollectionPage> GetAllTenantUsersDataFlow();
        Task<DirectoryRole> GetGlobalAdminRole();
        Task<DirectoryRole> GetSharePointAdminRole();
        Task<List<DirectoryObject>> GetAllUsersWithRole(DirectoryRole role);
        Task<List<DirectoryObject>> GetDirectoryObjectsByIdsAsync(List<string> objectIds);
        Task<DirectoryObject> GetUserManager(string id);
        Task<IEnumerable<MsGraphUser>> GetDeletedUsers();
        Dictionary<string, List<AssignedLicense>> GetLicensesOfDeletedUsers();

        Task<OrganizationInfo> GetOrganizationInfoAsync();

        Task<List<DirectoryRole>> GetDirectoryRoles();

        Task<List<String>> GetUserMemberObjects(string userId);

        Task<string> GetUserPhoto(Guid userGuid, string size = null);

        Task<List<SubscribedSku>> GetSubscribedSkus();

        /// <summary>
        /// Takes the previous delta token and the time it was created; the result pairs a string
        /// with the GUIDs of hard-deleted users.
        /// </summary>
        Task<Tuple<string, List<Guid>>> GetAllHardDeletedUsers(string deltaToken, DateTime deltaTokenCreatedOn);

        Task<Dictionary<string, MsGraphUser>> GetUsersDataAsync(IEnumerable<string> username, bool useBetaEndpoint = false);

        Task SetUserSignIn(Guid? userId, bool accountEnabled);

        Task<Dictionary<Guid, DateTime>> GetLatestExternalUsersSignInDates(IEnumerable<Guid> externalUsers);

        Task SoftDeleteUser(Guid? userId);

        Task RestoreUser(Guid? userId);

        /// <summary>
        /// Adds and removes licenses in one call: licensesToAdd carries full AssignedLicense
        /// objects, licensesToRemove only their GUIDs; the updated User is returned.
        /// </summary>
        Task<User> ManageUserLicensesAsync(Guid userGuid, IList<AssignedLicense> licensesToAdd, IList<Guid> licensesToRemove);

        Task<bool> VerifyUserExists(Guid userGuid);

        Task<string> GetUserEmailAddressByUPN(string upn);
    }
}
