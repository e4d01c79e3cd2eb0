/*
 * Declares the data-access contract for sites. It covers lookups that turn int ids, Guids and
 * SharePoint object ids into site records, listings filtered by user permissions, administrator
 * and owner queries, and writes for admins, ownership, archiving, deletion, restoration and
 * sharing settings. Many members take an int tenant id as their first parameter, which scopes the
 * call to one tenant. Several lookups come in pairs that return the same record type, either as a
 * sequence or as a Dictionary<int, ...>. GetSharePointObjectIdsFromSiteIds and
 * GetSiteIdsFromSharePointObjectIds map ids in opposite directions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.TableTypes;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    public interface ISitesRepository
    {
        /// <summary>
        /// Takes the same parameters and returns the same SiteInfo type as
        /// GetAllSiteLoadingInfosAsync. Here the CancellationToken is optional and defaults to
        /// CancellationToken.None, while the loading variant requires one.
        /// </summary>
        Task<IEnumerable<SiteInfo>> GetAllSiteInfosAsync(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken = default);
        Task<IEnumerable<SiteInfo>> GetAllSiteLoadingInfosAsync(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken);
        /// <summary>
        /// The sites of the tenant that the user of the security context may see, as list rows.
        /// </summary>
        Task<IEnumerable<SiteListInfo>> GetSitesForListAsync(int tenantId, IPointSecurityContext pointSecurityContext);
        /// <summary>
        /// This is the asynchronous lookup for a single int id. The overload that takes
        /// IEnumerable&lt;int&gt; returns SiteInfoLite records synchronously and takes no
        /// CancellationToken, so a batch call cannot be cancelled.
        /// </summary>
        Task<SiteInfoLite> GetConnectedSiteCollectionByDbId(int id, CancellationToken cancellationToken);
        /// <summary>
        /// A lookup by Guid returns the fuller SiteInfo rather than SiteInfoLite. The plural
        /// overload takes a List&lt;Guid&gt; and returns a sequence.
        /// </summary>
        Task<SiteInfo> GetConnectedSiteCollectionBySiteGuid(Guid siteGuid, CancellationToken cancellationToken);
        Task<IEnumerable<SiteInfo>> GetConnectedSiteCollectionsBySiteGuid(List<Guid> siteGuids, CancellationToken cancellationToken);
        IEnumerable<SiteInfoLite> GetConnectedSiteCollectionByDbId(IEnumerable<int> ids);
        /// <summary>
        /// siteIds comes after a required CancellationToken, so callers must supply a token here.
        /// siteTypes is null when omitted.
        /// </summary>
        Task<IEnumerable<SiteInfoBase>> GetBasicSiteInfosAsync(int tenantId, CancellationToken cancellationToken, IEnumerable<int> siteIds, List<SiteTypeEnum> siteTypes = null);
        /// <summary>
        /// Same parameters as GetBasicSiteInfosAsync, but returns a Dictionary&lt;int,
        /// SiteInfoBase&gt; instead of a sequence.
        /// </summary>
        Task<Dictionary<int, SiteInfoBase>> GetBasicSiteInfosByIdAsync(int tenantId, CancellationToken cancellationToken, IEnumerable<int> siteIds, List<SiteTypeEnum> siteTypes = null);
        Task<int> EnsureSite(int tenantId, string siteUrl, Guid siteId, CancellationToken cancellationToken = default);
        Task<IEnumerable<SiteInfoBase>> GetAllBasicSiteInfosAsync(int tenantId, CancellationToken cancellationToken, List<SiteTypeEnum> siteTypes = null);
        /// <summary>
        /// GetAllBasicSiteInfosAsync filters by a List&lt;SiteTypeEnum&gt;, but this method takes a
        /// single nullable SiteTypeEnum. Both the token and the type are optional here.
        /// </summary>
        Task<Dictionary<int, SiteInfoBase>> GetAllBasicSiteInfosByIdAsync(int tenantId, CancellationToken cancellationToken = default, SiteTypeEnum? siteType = null);
        /// <summary>
        /// Turns a list of site ids into SharePoint object ids. The next method goes the other way,
        /// and GetSiteIdFromSharePointObjectId handles one id with no tenant id or token.
        /// </summary>
        Task<List<int>> GetSharePointObjectIdsFromSiteIds(int tenantId, List<int> siteIds, CancellationToken cancellationToken);
        Task<List<int>> GetSiteIdsFromSharePointObjectIds(int tenantId, List<int> spObjectIds, CancellationToken cancellationToken = default);
        Task<IEnumerable<int>> GetSiteIdsWhereExternalUsersHavePermissions(int tenantId, List<int> siteIds, CancellationToken cancellationToken);
        Task<int> GetSiteIdFromSharePointObjectId(int sharePointObjectId);
        /// <summary>
        /// accountEnabled is a nullable bool that defaults to null, so callers may leave it out.
        /// Sites are selected through a FilterValue&lt;int&gt;.
        /// </summary>
        Task<IEnumerable<SiteCollectionAdministratorInfo>> GetAdministrators(int tenantId, FilterValue<int> siteCollectionFilter, bool? accountEnabled = null, CancellationToken cancellationToken = default);
        Task<CheckUsersAreAdministratorsResult> CheckIfUsersAreAdministrators(int tenantId, List<int> siteIds, IEnumerable<int> principalIds, CancellationToken cancellationToken);
        /// <summary>
        /// Takes no tenant id or token and returns a Dictionary&lt;int, SharePointSiteRolesDto&gt;.
        /// The two BySiteId variants below return sequences for one site collection.
        /// </summary>
        Task<Dictionary<int, SharePointSiteRolesDto>> GetAllFullControlSharePointSiteRoles();
        Task<IEnumerable<SharePointSiteRolesDto>> GetSharePointSiteRolesBySiteId(int siteCollectionId);
        Task<IEnumerable<SharePointSiteRolesDto>> GetFullControlSharePointSiteRolesBySiteId(int siteCollectionId, CancellationToken cancellationToken);
        Task<IEnumerable<PrincipalOnSiteInfo>> GetPrincipalsWithFullControlRoleOnSite(int tenantId, List<int> siteCollectionIds, CancellationToken cancellationToken);
        Task<IEnumerable<InactiveContentDto>> GetInactiveContentAsync(int tenantId, PointUserSitePermissions sitePermissions, PointUserGroupPermissions groupPermissions, List<int> selectedSiteTypes, CancellationToken cancellationToken);
        /// <summary>
        /// AddSiteAdmins and RemoveSiteAdmins take the same SiteAdminEntry sequence, so the same
        /// entries can be passed to either.
        /// </summary>
        Task AddSiteAdmins(IEnumerable<SiteAdminEntry> siteAdmins, CancellationToken cancellationToken);
        Task RemoveSiteAdmins(IEnumerable<SiteAdminEntry> siteAdmins, CancellationToken cancellationToken);
        Task<IEnumerable<SiteAdminsDTO>> GetSiteAdmins(FilterValue<int> siteIDs);
        Task<SiteAdminsPeoplePickerDTO> GetPeoplePickerMappedSiteAdmins(int siteId);
        Task<int> SetSiteOwner(int siteId, int ownerId);
        Task AddPrincipalToSharePointSiteUsers(int principalId, int siteId);
        Task<IEnumerable<SitesWithUserInfo>> GetSharePointSitesWithUser(int principalId, CancellationToken cancellationToken);
        /// <summary>
        /// filterByEnabledAutomaticLifecycleRenewal defaults to true when omitted. The preview
        /// variant below takes no days threshold.
        /// </summary>
        Task<IEnumerable<InactiveContentSiteInfo>> GetInactiveContentSiteInfos(int tenantId, int inactiveContentDaysThreshold, bool filterByEnabledAutomaticLifecycleRenewal = true);
        Task<IEnumerable<InactiveContentSiteInfo>> GetInactiveContentSiteInfosForPreview(int tenantId, bool filterByEnabledAutomaticLifecycleRenewal = true);
        /// <summary>
        /// KeepSiteUntil, SoftDeleteSitesAndConnectedGroups and ArchiveSite each take an acting
        /// principal id, a DateTime passed in by the caller, and a comment.
        /// </summary>
        Task KeepSiteUntil(int siteId, int keptById, DateTime keptUntil, string comment);
        Task SoftDeleteSitesAndConnectedGroups(int tenantId, List<int> siteIds, int deletedById, DateTime deletedOn, string comment);
        Task ArchiveSite(int siteId, string newName, int archivedByPrincipalId, DateTime archivedOn, string comment);
        /// <summary>
        /// Overloaded: a single site id returns PrincipalInfo records, and a list of site ids
        /// returns PrincipalOnSiteInfo records. Both overloads require a token.
        /// </summary>
        Task<IEnumerable<PrincipalInfo>> GetSiteOrGroupOwners(int siteId, CancellationToken cancellationToken);
        Task<IEnumerable<PrincipalOnSiteInfo>> GetSiteOrGroupOwners(List<int> siteIds, CancellationToken cancellationToken);
        Task SaveGroupMembers(int groupId, IEnumerable<int> userIds, int siteId);
        Task<IEnumerable<ArchivedGroupMembershipDTO>> GetAndDeleteArchivedGroupMembership(int siteId, IEnumerable<int> groupIds, CancellationToken cancellationToken);
        Task RestoreConnectedSitesAndGroups(int tenantId, List<int> siteIds, List<int> groupIds, CancellationToken cancellationToken);

        /// <summary>
        /// UnarchiveSite takes the name as an oldName argument, so a caller unarchiving a site must
        /// have that string at hand.
        /// </summary>
        Task UnarchiveSite(int siteId, string oldName);
        /// <summary>
        /// Synchronous and returns a bool. tenantId comes last here, whereas every other member
        /// that takes a tenant id has it first.
        /// </summary>
        bool AreSitesFromTenant(IEnumerable<int> siteIds, int tenantId);
        Task<IEnumerable<SiteMemberCount>> GetSiteMemberCounts(int tenantId, IEnumerable<int> siteIds, CancellationToken cancellationToken);
        Task<Dictionary<int, List<string>>> GetSiteMembers(int tenantId, IEnumerable<int> siteIds, CancellationToken cancellationToken);
        /// <summary>
        /// Takes one ExternalSharingCapabilityEnum value for a whole sequence of site ids.
        /// </summary>
        Task UpdateSiteSharingSettings(IEnumerable<int> siteIds, ExternalSharingCapabilityEnum newSharingSetting, CancellationToken cancellationToken);
        Task<IEnumerable<SiteCollaborator>> GetSiteCollaborators(int tenantId, List<int> siteIds, CollaboratorTypeEnum[] roleTypes);
        /// <summary>
        /// Returns a nullable int, so callers must handle null as well as a count.
        /// </summary>
        Task<int?> GetExternalUsersCountBySiteId(int siteId, CancellationToken cancellationToken);
        Task UpdateNumberOfExternalUsersOnSite(int connectedSiteId, int numberOfExternalUsers, CancellationToken cancellationToken);
    }
}
