/*
 * Turns one report row's identifying values into audit log queries, then condenses the audit rows
 * those queries return into display-ready audit information for that row. GetRowAuditInfoQuery
 * picks a query builder by the row's audit info type. Each builder fills a query object with the
 * tenant, a shared time window and, for most types, workload and operation filters from the list
 * fields, then matches the row's values against named audit fields. GetAuditRowInfo takes the
 * result lists for the same type and picks a summariser, which finds the relevant rows and
 * resolves audit user ids to principals through the principal repository. For the permissions
 * review types the summariser reads the second result list as the answer to the second query, so
 * both calls must use the same type.
 */
using MivaVex.SecurityManager.Base.Constants;
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.DTO.OrphanedUsers;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.MessageCenter;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.PrincipalRoleAssignment;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SPCondition;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SPObject;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Enum;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Audit
{
    /// <summary>
    /// Service to handle audit information for a report row
    /// </summary>
    public class AuditRowInfoService : IAuditRowInfoService
    {
        /// <summary>
        /// Resolves audit user ids (login names) to principals; every actor, creator, usage,
        /// disable and delete lookup in this class goes through GetPrincipalsByLoginNames on this
        /// repository.
        /// </summary>
        private readonly IPrincipalRepository _principalRepository;
        /// <summary>
        /// Used only when building external user queries, to load the connected site collection for
        /// a site GUID and learn whether it is linked to a group.
        /// </summary>
        private readonly ISitesRepository _siteRepository;
        /// <summary>
        /// Used only after the site lookup, to load the group whose object id and team GUID become
        /// extra sub-queries.
        /// </summary>
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;

        /// <summary>
        /// String list of values for Workload Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _externalUsersWorkload = new List<string>
        {
            AuditWorkloadEnum.AzureActiveDirectory.GetDescription(),
            AuditWorkloadEnum.SharePoint.GetDescription(),
            AuditWorkloadEnum.MicrosoftTeams.GetDescription(),
            AuditWorkloadEnum.SkypeForBusiness.GetDescription(),
            AuditWorkloadEnum.OneDrive.GetDescription()
        };

        /// <summary>
        /// String list of values for Operation Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _externalUsersOperations = new List<string>
        {
            "Add user",
            "SharingInvitationCreated",
            "SharingSet",
            "AddedToSecureLink",
            "Add member to group",
            "MemberAdded"
        };

        /// <summary>
        /// String list of values for Workload Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _uniquePermissionsWorkload = new List<string>
        {
            AuditWorkloadEnum.SharePoint.GetDescription(),
            AuditWorkloadEnum.MicrosoftTeams.GetDescription(),
            AuditWorkloadEnum.SkypeForBusiness.GetDescription(),
            AuditWorkloadEnum.OneDrive.GetDescription()
        };

        /// <summary>
        /// String list of values for Operation Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _uniquePermissionsOperations = new List<string>
        {
            "SharingInheritanceBroken",
            "SharingSet"
        };

        /// <summary>
        /// String list of values for Workload Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _accessLinksWorkload = new List<string>
        {
            AuditWorkloadEnum.SharePoint.GetDescription(),
            AuditWorkloadEnum.SkypeForBusiness.GetDescription(),
            AuditWorkloadEnum.OneDrive.GetDescription()
        };

        /// <summary>
        /// String list of values for Workload Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _usersOverviewWorkload = new List<string>
        {
            AuditWorkloadEnum.AzureActiveDirectory.GetDescription()
        };

        /// <summary>
        /// String list of values for Operation Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _anonymousAccessLinksOperations = new List<string>
        {
            "AnonymousLinkCreated",
            "AnonymousLinkUsed"
        };

        /// <summary>
        /// String list of values for Operation Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _sharingLinksOperations = new List<string>
        {
            "CompanyLinkCreated",
            "CompanyLinkUsed"
        };

        /// <summary>
        /// String list of values for Operation Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _flexibleLinksOperations = new List<string>
        {
            "SecureLinkCreated",
            "SecureLinkUsed"
        };

        /// <summary>
        /// String list of values for Operation Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _usersOverviewOperations = new List<string>
        {
            "UserLoggedIn"
        };

        /// <summary>
        /// String list of values for Workload Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _orphanedUsersWorkload = new List<string>
        {
            AuditWorkloadEnum.AzureActiveDirectory.GetDescription()
        };

        /// <summary>
        /// String list of values for Operation Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _orphanedUsersOperations = new List<string>
        {
            "Update user",
            "Delete user"
        };

        /// <summary>
        /// String list of values for Operation Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _standardTeamChannelOperations = new List<string>
        {
            "ChannelAdded"
        };

        /// <summary>
        /// String list of values for Workload Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _standardChannelWorkload = new List<string>
        {
            AuditWorkloadEnum.MicrosoftTeams.GetDescription()
        };

        /// <summary>
        /// String list of values for Operation Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _privateTeamChannelOperations = new List<string>
        {
            "SiteCollectionCreated"
        };

        /// <summary>
        /// String list of values for Workload Condition that should be taken in consideration
        /// </summary>
        private readonly List<string> _privateChannelWorkload = new List<string>
        {
            AuditWorkloadEnum.SharePoint.GetDescription()
        };

        /// <summary>
        /// General range for audit information
        /// </summary>
        private readonly QueryableRange<DateTime> _auditPeriod = new QueryableRange<DateTime>
        {
            From = DateTime.UtcNow.AddDays(-300),
            To = DateTime.UtcNow
        };

        /// <summary>
        /// Constructor with all neccessary dependencies
        /// </summary>
        /// <param name="principalRepository">Instance of type IPrincipalRepository</param>
        public AuditRowInfoService(IPrincipalRepository principalRepository, ISitesRepository siteRepository, IUnifiedGroupsRepository unifiedGroupsRepository)
        {
            // Dependencies are stored as given. Field initialisers run before this body, so
            // _auditPeriod is already fixed at this instance's creation time and reaches back 300
            // days from that moment.
            _principalRepository = principalRepository;
            _siteRepository = siteRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
        }

        /// <summary>
        /// Generates a list of query audit inputs based on the provided parameters and the audit info type
        /// </summary>
        /// <param name="auditInfoDto">Instance of type AuditInfoDTO</param>
        /// <returns>A list of query audit inputs</returns>
        public List<AuditRowQueryInput> GetRowAuditInfoQuery(AuditInfoDTO auditInfoDto)
        {
            // Each branch passes the tenant GUID and the row's AuditItem values; what each
            // position in AuditItem means depends on the type, as each builder shows.
            switch (auditInfoDto.AuditInfoType)
            {
                case AuditInfoEnum.ExternalUsers:
                    // The external user builder is asynchronous because it may load the site and
                    // group; this call blocks on it, and GetAwaiter().GetResult() rethrows a
                    // failing lookup's exception directly rather than wrapped in an
                    // AggregateException.
                    return getExternalUserAuditInfoQuery(auditInfoDto.TenantGuid, auditInfoDto.AuditItem).GetAwaiter().GetResult();
                case AuditInfoEnum.UniquePermissions:
                    return getUniquePermissionsAuditInfoQuery(auditInfoDto.TenantGuid, auditInfoDto.AuditItem);
                case AuditInfoEnum.AnonymousAccessLinks:
                case AuditInfoEnum.SharingLinks:
                case AuditInfoEnum.FlexibleAccessLinks:
                    // The three link types share one builder, which uses the type only to choose
                    // the operation list.
                    return getAccessLinksInfoAuditQuery(auditInfoDto.TenantGuid, auditInfoDto.AuditItem, auditInfoDto.AuditInfoType);
                case AuditInfoEnum.UserOverview:
                    // Only the first AuditItem value is used, as the login name; with an empty
                    // list FirstOrDefault passes null, which then becomes the single UserId filter
                    // value.
                    return getUsersOverviewAuditInfoQuery(auditInfoDto.TenantGuid, auditInfoDto.AuditItem.FirstOrDefault());
                case AuditInfoEnum.OrphanedUsers:
                    return getOrphanedUsersAuditInfoQuery(auditInfoDto.TenantGuid, auditInfoDto.AuditItem);
                case AuditInfoEnum.StandardTeamChannel:
                    return getStandardTeamChannelAuditInfoQuery(auditInfoDto.TenantGuid, auditInfoDto.AuditItem);
                case AuditInfoEnum.PrivateTeamChannel:
                    return getPrivateTeamChannelAuditInfoQuery(auditInfoDto.TenantGuid, auditInfoDto.AuditItem);
                case AuditInfoEnum.PermissionsReviewMembership:
                    return getPermissionsReviewMembershipInfoQuery(auditInfoDto.TenantGuid, auditInfoDto.AuditItem);
                case AuditInfoEnum.PermissionsReviewMembershipExternalUser:
                    // Produces two query inputs, membership first and external user second;
                    // setPermissionsReviewMembershipAuditInfo relies on that order when reading
                    // the results.
                    return getPermissionsReviewMembershipExternalUserInfoQuery(auditInfoDto.TenantGuid, auditInfoDto.AuditItem);
            }

            // Any type not listed above yields an empty query list instead of throwing.
            return new List<AuditRowQueryInput>();
        }

        /// <summary>
        /// Gets audit information based on the audit info type and retrieves additional row refinement information
        /// </summary>
        /// <param name="auditData">List of audit results</param>
        /// <param name="auditInfoType">Instance of type AuditInfoEnum</param>
        /// <param name="tenantId">Id of the tenant in which the operation will be executed</param>
        /// <returns>The compiled audit information</returns>
        public async Task<AuditInfo> GetAuditRowInfo(IEnumerable<List<AuditData>> auditData, AuditInfoEnum auditInfoType, int tenantId)
        {
            // Thin public wrapper; all branching by type happens in setAuditInfoData.
            return await setAuditInfoData(auditData, auditInfoType, tenantId);
        }

        /// <summary>
        /// Compiles the audit information based on the provided parameters
        /// </summary>
        /// <param name="auditData">List of audit results</param>
        /// <param name="auditInfoType">Instance of type AuditInfoEnum</param>
        /// <param name="tenantId">Id of the tenant in which the operation will be executed</param>
        /// <returns>The compiled audit information</returns>
        private async Task<AuditInfo> setAuditInfoData(IEnumerable<List<AuditData>> auditData, AuditInfoEnum auditInfoType, int tenantId)
        {
            // auditData holds one result list per query input built by GetRowAuditInfoQuery. Every
            // branch except the permissions review one reads only the first list, and First()
            // throws InvalidOperationException if the outer sequence is empty.
            switch (auditInfoType)
            {
                case AuditInfoEnum.AnonymousAccessLinks:
                    return await setAnonymousLinksAuditInfo(auditData.First(), tenantId);
                case AuditInfoEnum.SharingLinks:
                    return await setSharingLinksAuditInfo(auditData.First(), tenantId);
                case AuditInfoEnum.FlexibleAccessLinks:
                    return await setFlexibleLinksAuditInfo(auditData.First(), tenantId);
                case AuditInfoEnum.UserOverview:
                    // User overview needs no principal lookup: it takes the CreationTime of the
                    // first row as the results arrive, so it depends on their order, and gives a
                    // null date when the list is empty.
                    return new AuditInfo
                    {
                        CreationTitle = "Last Logged In",
                        CreationDate = auditData.First().FirstOrDefault()?.CreationTime
                    };
                case AuditInfoEnum.OrphanedUsers:
                    return await setOrphanedUsersAuditInfo(auditData.First(), tenantId);
                case AuditInfoEnum.StandardTeamChannel:
                case AuditInfoEnum.PrivateTeamChannel:
                    return await setChannelAuditInfo(auditData.First(), tenantId);
                case AuditInfoEnum.PermissionsReviewMembership:
                case AuditInfoEnum.PermissionsReviewMembershipExternalUser:
                    // The whole sequence is passed because this summary combines the membership
                    // result with the optional external user result.
                    return await setPermissionsReviewMembershipAuditInfo(auditData, tenantId);
                default:
                    // ExternalUsers and UniquePermissions reach this branch: the earliest row
                    // supplies actor and date, then type-specific labels are added.
                    var auditInfo = await getActorData(auditData.First(), tenantId);

                    return setAuditInfoActorAndCreationTitle(auditInfo, auditInfoType);
            }
        }

        /// <summary>
        /// Finds who produced the earliest row in the list and when. The row is chosen by ascending
        /// CreationTime and its UserId is resolved to a principal. When no principal matches, the
        /// result is Actor "N/A", ActorDatabaseId -1 and a null CreationDate even though a row
        /// exists; for example a row from a user absent from the principal store reports no date at
        /// all. An empty list gives the same result without a repository call. Labels are left
        /// unset for callers to fill.
        /// </summary>
        private async Task<AuditInfo> getActorData(List<AuditData> auditData, int tenantId)
        {
            PrincipalInfo actor = null;

            var actorData = auditData
                                .OrderBy(x => x.CreationTime)
                                .FirstOrDefault();

            if (actorData != null)
            {
                actor = (await _principalRepository.GetPrincipalsByLoginNames(tenantId, new List<string>
                {
                    actorData.UserId
                }))
                    .FirstOrDefault();
            }

            return new AuditInfo
            {
                Actor = actor?.DisplayName ?? "N/A",
                ActorDatabaseId = actor != null ? actor.PrincipalID : -1,
                CreationDate = actor != null ? actorData.CreationTime : (DateTime?)null
            };
        }

        /// <summary>
        /// Adds the label pair only for the two types that use generic actor data; for every other
        /// type the object comes back untouched, which keeps labels a caller has already set, such
        /// as the channel ones.
        /// </summary>
        private AuditInfo setAuditInfoActorAndCreationTitle(AuditInfo auditInfo, AuditInfoEnum auditInfoType)
        {
            switch (auditInfoType)
            {
                case AuditInfoEnum.ExternalUsers:
                    auditInfo.ActorTitle = "Added by:";
                    auditInfo.CreationTitle = "Added on:";
                    return auditInfo;
                case AuditInfoEnum.UniquePermissions:
                    auditInfo.ActorTitle = "Initially shared by:";
                    auditInfo.CreationTitle = "Initially shared on:";
                    return auditInfo;
                default:
                    return auditInfo;
            }
        }

        /// <summary>
        /// Builds the membership review summary from one or two result lists. The first row of the
        /// first list is reported as the latest activity, using its Operation text and time, or
        /// "N/A" and null when that list is empty; its query is capped at one row. A second list,
        /// present only for the external user variant, supplies the earliest row's actor and date
        /// as "Added by" and "Added on". An empty outer sequence makes First() throw.
        /// </summary>
        private async Task<PermissionsReviewMembershipAuditInfo> setPermissionsReviewMembershipAuditInfo(IEnumerable<List<AuditData>> auditData, int tenantId)
        {
            // Materialised once so the sequence is not enumerated again for First, Count and
            // indexing.
            var auditDataList = auditData.ToList();
            var lastActivity = auditDataList.First().FirstOrDefault();

            var auditInfo = new PermissionsReviewMembershipAuditInfo
            {
                LastActivityTitle = "Latest activity:",
                LastActivity = lastActivity?.Operation ?? "N/A",
                LastActivityOnTitle = "Latest activity on:",
                LastActivityOn = lastActivity?.CreationTime
            };

            // For the plain membership type there is only one list, so the actor and creation
            // fields stay unset.
            if (auditDataList.Count > 1)
            {
                var grantedAccess = auditDataList[1];
                var actorInfo = await getActorData(grantedAccess, tenantId);

                auditInfo.ActorTitle = "Added by:";
                auditInfo.Actor = actorInfo.Actor;
                auditInfo.ActorDatabaseId = actorInfo.ActorDatabaseId;
                auditInfo.CreationTitle = "Added on:";
                auditInfo.CreationDate = actorInfo.CreationDate;
            }

            return auditInfo;
        }
        /// <summary>
        /// The creator is the user of the earliest AnonymousLinkCreated row; usages are kept as
        /// bare timestamps, without resolving who used the link.
        /// </summary>
        private async Task<AnonymousLinkAuditInfo> setAnonymousLinksAuditInfo(List<AuditData> auditData, int tenantId)
        {
            PrincipalInfo creator = null;
            var createdOn = auditData.Where(x => x.OperationOriginal == "AnonymousLinkCreated").OrderBy(x => x.CreationTime).FirstOrDefault();

            if (createdOn != null)
            {
                creator = (await _principalRepository.GetPrincipalsByLoginNames(tenantId, new List<string>(){createdOn.UserId})).FirstOrDefault();
            }

            // Usage times are sorted newest first, duplicate times removed, then five at most are
            // kept. Example: times t6, t6, t5, t4, t3, t2, t1 reduce to t6, t5, t4, t3, t2, one
            // entry per distinct time.
            var lastUsages = auditData.Where(x => x.OperationOriginal == "AnonymousLinkUsed")
                .OrderByDescending(x => x.CreationTime)
                .Select(x => x.CreationTime)
                .Distinct()
                .ToList().Take(5);

            // Without a created row or a matching principal the creator shows as "N/A" with id -1,
            // while the usages are still reported.
            return new AnonymousLinkAuditInfo
            {
                Actor = creator?.DisplayName ?? "N/A",
                ActorTitle = "Link Created By:" ,
                ActorDatabaseId = creator != null ? creator.PrincipalID : -1 ,
                LastUsagesTitle = "Last Usage:",
                LastUsages = lastUsages.ToList()
            };
        }

        /// <summary>
        /// Follows the anonymous summary for the creator, but attributes each recent usage to a
        /// resolved principal, giving a map from principal id to usage time and display name.
        /// </summary>
        private async Task<SharingLinkAuditInfo> setSharingLinksAuditInfo(List<AuditData> auditData, int tenantId)
        {
            PrincipalInfo creator = null;
            var createdOn = auditData.Where(x => x.OperationOriginal == "CompanyLinkCreated").OrderBy(x => x.CreationTime).FirstOrDefault();

            if (createdOn != null)
            {
                creator = (await _principalRepository.GetPrincipalsByLoginNames(tenantId, new List<string>()
                {
                    createdOn.UserId
                })).FirstOrDefault();
            }

            // CompanyLinkUsed rows are sorted newest first, reduced to one per timestamp and then
            // one per UserId, and at most five are kept. For example two rows by the same user at
            // different times reduce to a single entry for that user. One row per UserId is needed
            // here because ToDictionary throws on a repeated key.
            var accessLogDictionary = auditData.Where(x => x.OperationOriginal == "CompanyLinkUsed")
                .OrderByDescending(x => x.CreationTime)
                .DistinctBy(x => x.CreationTime)
                .DistinctBy(x => x.UserId)
                .Take(5)
                .ToDictionary(x =>
                     x.UserId
                    ,x => x.CreationTime
                );

            // All usage user ids are resolved in one call; users with no matching principal are
            // simply absent from the loop below, so the map can hold fewer entries than the
            // dictionary.
            var principals = (await _principalRepository.GetPrincipalsByLoginNames(tenantId, accessLogDictionary.Keys.ToList()));

            Dictionary<int ,LinkUsageData> linkUsageDictionary = new Dictionary<int, LinkUsageData>();

            foreach (var user in principals)
            {
                // A principal's usage time is found by comparing its Name with the audit UserId
                // while ignoring case; when no key matches, FirstOrDefault yields the default
                // timestamp value. Add throws if two returned principals share a PrincipalID.
                linkUsageDictionary.Add(
                    user.PrincipalID,
                    new LinkUsageData()
                    {
                        UsageDateTime = accessLogDictionary.Where(x => x.Key.Equals(user.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault(),
                        UserDisplayName = user.DisplayName
                    }
                );
            };

            return new SharingLinkAuditInfo
            {
                Actor = creator?.DisplayName ?? "N/A",
                ActorTitle = "Link Created By:",
                ActorDatabaseId = creator?.PrincipalID ?? -1,
                LastUsagesTitle = "Last Usage:",
                LastUsages = linkUsageDictionary
            };
        }

        /// <summary>
        /// Same steps as the sharing link summary, applied to SecureLinkCreated and SecureLinkUsed
        /// rows and returned as the same SharingLinkAuditInfo type.
        /// </summary>
        private async Task<SharingLinkAuditInfo> setFlexibleLinksAuditInfo(List<AuditData> auditData, int tenantId)
        {
            PrincipalInfo creator = null;
            var createdOn = auditData.Where(x => x.OperationOriginal == "SecureLinkCreated").OrderBy(x => x.CreationTime).FirstOrDefault();

            if (createdOn != null)
            {
                var results = await _principalRepository.GetPrincipalsByLoginNames(tenantId, new List<string>()
                {
                    createdOn.UserId
                });

                creator = results.FirstOrDefault();
            }

            // Same narrowing as for company links: newest first, one row per timestamp, then per
            // user, five at most, keyed by UserId.
            var accessLogDictionary = auditData.Where(x => x.OperationOriginal == "SecureLinkUsed")
                .OrderByDescending(x => x.CreationTime)
                .DistinctBy(x => x.CreationTime)
                .DistinctBy(x => x.UserId)
                .Take(5)
                .ToDictionary(x =>
                    x.UserId
                    ,x => x.CreationTime
                );

            // Usage user ids are resolved together; only returned principals get an entry below.
            var principals = await _principalRepository.GetPrincipalsByLoginNames(tenantId, accessLogDictionary.Keys.ToList());

            Dictionary<int ,LinkUsageData> linkUsageDictionary = new Dictionary<int, LinkUsageData>();

            foreach (var user in principals)
            {
                linkUsageDictionary.Add(
                    user.PrincipalID,
                    new LinkUsageData
                    {
                        UsageDateTime = accessLogDictionary.Where(x => x.Key.Equals(user.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault(),
                        UserDisplayName = user.DisplayName
                    }
                );
            };

            return new SharingLinkAuditInfo
            {
                Actor = creator?.DisplayName ?? "N/A",
                ActorTitle = "Link Created By:",
                ActorDatabaseId = creator?.PrincipalID ?? -1,
                LastUsagesTitle = "Last Usage:",
                LastUsages = linkUsageDictionary
            };
        }

        /// <summary>
        /// Scans rows newest first and records the most recent disable and the most recent delete,
        /// each with its resolved actor. A disable is an "Updated user" row whose
        /// ModifiedProperties match disabledRegex; a delete is a "Deleted user" row. Each slot is
        /// filled once, guarded by its null date, and the loop stops as soon as both are set. An
        /// event never found leaves its fields at their defaults, and an empty list returns an
        /// empty object without repository calls.
        /// </summary>
        private async Task<OrphanedUserAuditInfo> setOrphanedUsersAuditInfo(List<AuditData> auditData, int tenantId)
        {
            var auditInfo = new OrphanedUserAuditInfo();

            foreach (var auditDataItem in auditData.OrderByDescending(x => x.CreationTime))
            {
                // The null-date check comes first, so the regex and the lookup stop running once a
                // disable is recorded; only rows whose Operation is "Updated user" reach IsMatch,
                // which throws ArgumentNullException if their ModifiedProperties is null.
                if (auditInfo.DisabledOn == null && auditDataItem.Operation == "Updated user" && disabledRegex.IsMatch(auditDataItem.ModifiedProperties))
                {
                    // The actor is whoever performed the audited change, resolved from the row's
                    // UserId; an unknown user gives "N/A" and -1.
                    var user = await GetPrincipalInfo(auditDataItem, tenantId);

                    auditInfo.DisabledBy = user?.DisplayName ?? "N/A";
                    auditInfo.DisabledByDatabaseId = user?.PrincipalID ?? -1;
                    auditInfo.DisabledOn = auditDataItem.CreationTime;
                }

                if (auditInfo.DeletedOn == null && auditDataItem.Operation == "Deleted user")
                {
                    // Same resolution as for the disable; each event does its own repository call.
                    var user = await GetPrincipalInfo(auditDataItem, tenantId);

                    auditInfo.DeletedBy = user?.DisplayName ?? "N/A";
                    auditInfo.DeletedByDatabaseId = user?.PrincipalID ?? -1;
                    auditInfo.DeletedOn = auditDataItem.CreationTime;
                }

                // Example: rows at t3 (Deleted user), t2 (Updated user disabling the account) and
                // t1 (another disable) record the delete at t3 and the disable at t2, then stop
                // before t1.
                if (auditInfo.DeletedOn != null && auditInfo.DisabledOn != null) { break; }
            }

            return auditInfo;
        }

        /// <summary>
        /// Creator summary for both standard and private channels: the earliest row's user and time
        /// with "Created By" and "Created On" labels. It repeats getActorData's lookup, with the
        /// same "N/A", -1 and null date fallbacks when no principal matches.
        /// </summary>
        private async Task<AuditInfo> setChannelAuditInfo(List<AuditData> auditData, int tenantId)
        {
            PrincipalInfo actor = null;

            var actorData = auditData
                                .OrderBy(x => x.CreationTime)
                                .FirstOrDefault();

            if (actorData != null)
            {
                actor = (await _principalRepository.GetPrincipalsByLoginNames(tenantId, new List<string>
                {
                    actorData.UserId
                }))
                    .FirstOrDefault();
            }

            var initialAuditInfo = new AuditInfo
            {
                Actor = actor?.DisplayName ?? "N/A",
                ActorTitle = "Created By",
                ActorDatabaseId = actor != null ? actor.PrincipalID : -1,
                CreationTitle = "Created On",
                CreationDate = actor != null ? actorData.CreationTime : (DateTime?) null
            };

            // Passing StandardTeamChannel reaches the default branch, which leaves the labels set
            // just above unchanged.
            return setAuditInfoActorAndCreationTitle(initialAuditInfo, AuditInfoEnum.StandardTeamChannel);
        }

        /// <summary>
        /// Gets a query input for External User type of audit information
        /// </summary>
        /// <param name="tenantIdGuid"> Guid of the tenant to be used in inputs</param>
        /// <param name="auditItemProperties">List of typical values relevat for auditing</param>
        /// <returns>A list of query audit inputs</returns>
        private async Task<List<AuditRowQueryInput>> getExternalUserAuditInfoQuery(Guid tenantIdGuid, List<string> auditItemProperties)
        {
            // Positions 0 and 1 of the item list are the values to match; nulls are dropped so a
            // missing one never becomes a null match value. Take and Where are deferred and are
            // evaluated when ToList runs below.
            var first2AuditItology = auditItemProperties.Take(2).Where(u => u != null);
            // Main query: this tenant, the shared audit window, any of the external user
            // operations, the listed workloads, and the row values matched against ObjectId,
            // TargetUserOrGroupName or Members.
            var query = new ComplexQuery()
            {
                OrganizationId = tenantIdGuid,
                CreationTime = _auditPeriod,
                Operation = new QueryableCollection<string>()
                {
                    Operator = ListQueryOperatorEnum.OR,
                    List = _externalUsersOperations
                },
                Workload = new QueryableCollection<string>()
                {
                    List = _externalUsersWorkload
                },
                QueryDefinition = new MultiFieldQuery<List<string>>()
                {
                    Value = first2AuditItology.ToList(),
                    Operator = ListQueryOperatorEnum.OR,
                    FieldNameList = new List<string>
                    {
                        "ObjectId",
                        "TargetUserOrGroupName",
                        "Members"
                    }
                },
            };

            // A third or later item means a site was given, and the last item is read as the site
            // collection GUID. For example [id, name, siteGuid] adds a Site filter for siteGuid;
            // on the membership external user path the list is cut to three items, so the entity
            // id becomes this site value.
            if (auditItemProperties.Count > 2)
            {
                var siteCollectionId = auditItemProperties.Last();

                var nestedQuery = new ComplexQuery()
                {
                    QueryDefinition = new MultiFieldQuery<List<string>>()
                    {
                        Value = new List<string> { siteCollectionId },
                        Operator = ListQueryOperatorEnum.OR,
                        FieldNameList = new List<string>
                        {
                            "Site"
                        }
                    }
                };

                query.AddSubQuery(nestedQuery);

                // new Guid throws FormatException when the last item is not a GUID string. The
                // site is loaded only to learn whether it is linked to a group.
                var site = await _siteRepository.GetConnectedSiteCollectionBySiteGuid(new Guid(siteCollectionId), System.Threading.CancellationToken.None);

                // Only group-connected sites add group criteria: the group's object id as GroupID
                // and, when a team GUID is stored, that GUID as TeamGuid.
                if (site.GroupDatabaseId != null)
                {
                    var group = await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync((int)site.GroupDatabaseId, System.Threading.CancellationToken.None);

                    var groupQuery = new ComplexQuery()
                    {
                        QueryDefinition = new MultiFieldQuery<List<string>>()
                        {
                            Value = new List<string> { group.GroupObjectID.ToString() },
                            Operator = ListQueryOperatorEnum.OR,
                            FieldNameList = new List<string>
                            {
                                "GroupID"
                            }
                        }
                    };

                    query.AddSubQuery(groupQuery);

                    // A null or empty AuditTeamGuid means no team sub-query is attached.
                    if (!string.IsNullOrEmpty(group.AuditTeamGuid))
                    {
                        var teamQuery = new ComplexQuery()
                        {
                            QueryDefinition = new MultiFieldQuery<List<string>>()
                            {
                                Value = new List<string> { group.AuditTeamGuid },
                                Operator = ListQueryOperatorEnum.OR,
                                FieldNameList = new List<string>
                                {
                                    "TeamGuid"
                                }
                            }
                        };

                        query.AddSubQuery(teamQuery);
                    }
                }
            }

            // Always a single query input, however many sub-queries were attached to it.
            return new List<AuditRowQueryInput>()
            {
                new AuditRowQueryInput()
                {
                    Query = query
                }
            };
        }

        /// <summary>
        /// Gets queries for Information about a user's membership in a specific SharePoint group
        /// including information about group and/or team permissions
        /// </summary>
        /// <param name="tenantIdGuid"> Guid of the tenant to be used in inputs</param>
        /// <param name="auditItemProperties">List of typical values relevat for auditing</param>
        /// <returns>A list of query audit inputs</returns>
        private List<AuditRowQueryInput> getPermissionsReviewMembershipInfoQuery(Guid tenantIdGuid, List<string> auditItemProperties)
        {
            // Item layout for membership review: positions 0 and 1 are the user values, 2 the
            // entity matched as Site, 3 an optional group id and 4 an optional team GUID.
            // ElementAtOrDefault yields null for missing positions, so a short list omits the
            // group and team filters, and with fewer than three items the Site sub-query gets a
            // null value. Example: [a, b, site, "", team] adds only the team filter.
            var first2AuditItology = auditItemProperties.Take(2).Where(u => u != null);
            var entityId = auditItemProperties.ElementAtOrDefault(2);
            var groupId = auditItemProperties.ElementAtOrDefault(3);
            var teamGuid = auditItemProperties.ElementAtOrDefault(4);

            // User values are matched against QueryDataMapper.UserFieldList rather than a fixed
            // field list; no workload filter is set and the operation list is left null.
            var memberQuery = new ComplexQuery()
            {
                OrganizationId = tenantIdGuid,
                CreationTime = _auditPeriod,
                Operation = new QueryableCollection<string>()
                {
                    List = null
                },
                QueryDefinition = new MultiFieldQuery<List<string>>()
                {
                    Value = first2AuditItology.ToList(),
                    Operator = ListQueryOperatorEnum.OR,
                    FieldNameList = QueryDataMapper.UserFieldList
                }
            };

            memberQuery.AddSubQuery(new ComplexQuery()
            {
                QueryDefinition = new MultiFieldQuery<List<string>>()
                {
                    Value = new List<string> { entityId },
                    Operator = ListQueryOperatorEnum.OR,
                    FieldNameList = new List<string>
                    {
                        "Site"
                    }
                }
            });

            // Group and team criteria are attached as the typed AAD and Teams property classes
            // instead of field-name queries.
            if(!groupId.IsNullOrEmpty())
            {
                memberQuery.AddSubQuery(new AADQueryableProperties()
                {
                    GroupID = new QueryableCollection<string>()
                    {
                        List = new List<string>
                        {
                            groupId
                        }
                    }
                });
            }

            if(!teamGuid.IsNullOrEmpty())
            {
                memberQuery.AddSubQuery(new TeamsQueryableProperties()
                {
                    TeamGuid = new QueryableCollection<string>()
                    {
                        List = new List<string>
                        {
                            teamGuid
                        }
                    }
                });
            }

            // The one-row cap pairs with setPermissionsReviewMembershipAuditInfo, which reports
            // the first row of this result as the latest activity.
            return new List<AuditRowQueryInput>()
            {
                new AuditRowQueryInput()
                {
                    Query = memberQuery,
                    MaxNumberOfRowsInResultSet = 1
                }
            };
        }

        /// <summary>
        /// Gets queries for Information about a external user's membership in a specific SharePoint group
        /// including information about group and/or team permissions
        /// </summary>
        /// <param name="tenantIdGuid"> Guid of the tenant to be used in inputs</param>
        /// <param name="auditItemProperties">List of typical values relevat for auditing</param>
        /// <returns>A list of query audit inputs</returns>
        private List<AuditRowQueryInput> getPermissionsReviewMembershipExternalUserInfoQuery(Guid tenantIdGuid, List<string> auditItemProperties)
        {
            // Membership query first, then the external user query built from the first three
            // items: the two user values and the entity id, which that builder reads as a site
            // GUID. Positions 3 and 4 are not passed on, so any group and team criteria in the
            // second query come from the site lookup instead. Blocks synchronously on the
            // asynchronous builder.
            return getPermissionsReviewMembershipInfoQuery(tenantIdGuid, auditItemProperties)
                .Concat(getExternalUserAuditInfoQuery(tenantIdGuid, auditItemProperties.Take(3).ToList()).GetAwaiter().GetResult())
                .ToList();
        }

        /// <summary>
        /// Gets queries for Information about Unique Perissions
        /// </summary>
        /// <param name="tenantGuid"> Guid of the tenant to be used in inputs</param>
        /// <param name="auditItemProperties">List of typical values relevat for auditing</param>
        /// <returns>A list of query audit inputs</returns>
        private List<AuditRowQueryInput> getUniquePermissionsAuditInfoQuery(Guid tenantGuid, List<string> auditItemProperties)
        {
            // Every item value is matched against ObjectId only, within the shared window, for the
            // inheritance-broken and sharing-set operations in the listed workloads.
            var query = new ReportRowAuditQueryableProperties
            {
                OrganizationId = tenantGuid,
                CreationTime = _auditPeriod,
                Operation = new QueryableCollection<string>()
                {
                    Operator = ListQueryOperatorEnum.OR,
                    List = _uniquePermissionsOperations
                },
                Workload = new QueryableCollection<string>()
                {
                    List = _uniquePermissionsWorkload
                },
                ObjectId = new MultiFieldQuery<List<string>>
                {
                    Value = auditItemProperties,
                    FieldNameList = new List<string>
                    {
                        "ObjectId"
                    }
                }
            };

            return new List<AuditRowQueryInput>()
            {
                new AuditRowQueryInput()
                {
                    Query = query
                }
            };
        }

        /// <summary>
        /// Gets queries for Information about Anonymous, Sharing and Flexible links
        /// </summary>
        /// <param name="tenantGuid"> Guid of the tenant to be used in inputs</param>
        /// <param name="auditItemProperties">List of typical values relevat for auditing</param>
        /// <param name="linkType">Access link type</param>
        /// <returns>A list of query audit inputs</returns>
        private List<AuditRowQueryInput> getAccessLinksInfoAuditQuery(Guid tenantGuid, List<string> auditItemProperties, AuditInfoEnum linkType)
        {
            // Any type value other than anonymous or sharing links, not only FlexibleAccessLinks,
            // selects the flexible link operations.
            List<string> operations;

            if (linkType == AuditInfoEnum.AnonymousAccessLinks)
            {
                operations = _anonymousAccessLinksOperations;
            }
            else if (linkType == AuditInfoEnum.SharingLinks)
            {
                operations = _sharingLinksOperations;
            }
            else
            {
                operations = _flexibleLinksOperations;
            }

            // Item values may match either ObjectId or ListItemUniqueId. All link types share the
            // same workloads and differ only in their created and used operations, which the
            // summarisers later split again by OperationOriginal.
            var query = new ReportRowAuditQueryableProperties
            {
                OrganizationId = tenantGuid,
                CreationTime = _auditPeriod,
                Operation = new QueryableCollection<string>()
                {
                    Operator = ListQueryOperatorEnum.OR,
                    List = operations
                },
                Workload = new QueryableCollection<string>()
                {
                    List = _accessLinksWorkload
                },
                ObjectId = new MultiFieldQuery<List<string>>
                {
                    Value = auditItemProperties,
                    FieldNameList = new List<string>
                    {
                        "ObjectId",
                        "ListItemUniqueId"
                    }
                }
            };

            return new List<AuditRowQueryInput>()
            {
                new AuditRowQueryInput()
                {
                    Query = query
                }
            };
        }

        /// <summary>
        /// Gets queries for Information about a user's overview
        /// </summary>
        /// <param name="tenantGuid"> Guid of the tenant to be used in inputs</param>
        /// <param name="loginName">User's unique login name</param>
        /// <returns>A list of query audit inputs</returns>
        private List<AuditRowQueryInput> getUsersOverviewAuditInfoQuery(Guid tenantGuid, string loginName)
        {
            // Uses a base properties object with a UserId filter instead of the ObjectId field
            // query other builders use, so it selects sign-in rows of this one login.
            var query = new BaseQueryableProperties
            {
                OrganizationId = tenantGuid,
                CreationTime = _auditPeriod,
                Workload = new QueryableCollection<string>()
                {
                    List = _usersOverviewWorkload
                },
                Operation = new QueryableCollection<string>()
                {
                    List = _usersOverviewOperations
                },
                UserId = new QueryableCollection<string>()
                {
                    List = new List<string>
                    {
                        loginName
                    }
                }
            };

            return new List<AuditRowQueryInput>()
            {
                new AuditRowQueryInput()
                {
                    Query = query
                }
            };
        }

        /// <summary>
        /// Gets queries for Information about Orphaned Users (when they were disabled and/or deleted and by whom)
        /// </summary>
        /// <param name="tenantGuid"> Guid of the tenant to be used in inputs</param>
        /// <param name="auditItemProperties">List of typical values relevat for auditing</param>
        /// <returns>A list of query audit inputs</returns>
        private List<AuditRowQueryInput> getOrphanedUsersAuditInfoQuery(Guid tenantGuid, List<string> auditItemProperties)
        {
            // Filters user update and delete operations on the given object ids;
            // setOrphanedUsersAuditInfo then classifies the returned rows itself by their
            // Operation text and modified properties.
            var query = new ReportRowAuditQueryableProperties
            {
                OrganizationId = tenantGuid,
                CreationTime = _auditPeriod,
                Operation = new QueryableCollection<string>()
                {
                    Operator = ListQueryOperatorEnum.OR,
                    List= _orphanedUsersOperations
                },
                Workload = new QueryableCollection<string>()
                {
                    List = _orphanedUsersWorkload
                },
                ObjectId = new MultiFieldQuery<List<string>>
                {
                    Value = auditItemProperties,
                    FieldNameList = new List<string>
                    {
                        "ObjectId"
                    }
                }
            };

            return new List<AuditRowQueryInput>()
            {
                new AuditRowQueryInput()
                {
                    Query = query
                }
            };
        }

        /// <summary>
        /// Gets queries for Information about a Standard Team Channel (who created it)
        /// </summary>
        /// <param name="tenantGuid"> Guid of the tenant to be used in inputs</param>
        /// <param name="auditItemProperties">List of typical values relevat for auditing</param>
        /// <returns>A list of query audit inputs</returns>
        private List<AuditRowQueryInput> getStandardTeamChannelAuditInfoQuery(Guid tenantGuid, List<string> auditItemProperties)
        {
            // Channel creation rows in the Teams workload are matched through the ChannelGuid
            // field rather than ObjectId.
            var query = new ReportRowAuditQueryableProperties
            {
                OrganizationId = tenantGuid,
                CreationTime = _auditPeriod,
                Operation = new QueryableCollection<string>()
                {
                    List = _standardTeamChannelOperations
                },
                Workload = new QueryableCollection<string>()
                {
                    List = _standardChannelWorkload
                },
                ObjectId = new MultiFieldQuery<List<string>>
                {
                    Value = auditItemProperties,
                    FieldNameList = new List<string>
                    {
                        "ChannelGuid"
                    }
                }
            };

            return new List<AuditRowQueryInput>()
            {
                new AuditRowQueryInput()
                {
                    Query = query
                }
            };
        }

        /// <summary>
        /// Gets queries for Information about a Private Team Channel (who created it)
        /// </summary>
        /// <param name="tenantGuid"> Guid of the tenant to be used in inputs</param>
        /// <param name="auditItemProperties">List of typical values relevat for auditing</param>
        /// <returns>A list of query audit inputs</returns>
        private List<AuditRowQueryInput> getPrivateTeamChannelAuditInfoQuery(Guid tenantGuid, List<string> auditItemProperties)
        {
            // Private channels are looked up as site collection creations in SharePoint, with the
            // item values compared to the Site field.
            var query = new ReportRowAuditQueryableProperties
            {
                OrganizationId = tenantGuid,
                CreationTime = _auditPeriod,
                Operation = new QueryableCollection<string>()
                {
                    List= _privateTeamChannelOperations
                },
                Workload = new QueryableCollection<string>()
                {
                    List = _privateChannelWorkload
                },
                ObjectId = new MultiFieldQuery<List<string>>
                {
                    Value = auditItemProperties,
                    FieldNameList = new List<string>
                    {
                        "Site"
                    }
                }
            };

            return new List<AuditRowQueryInput>()
            {
                new AuditRowQueryInput()
                {
                    Query = query
                }
            };
        }

        /// <summary>
        /// Matches modified-property text where the AccountEnabled entry is followed, after
        /// optional whitespace, by a NewValue string containing false, for example "Name":
        /// "AccountEnabled", "NewValue": "[false]". Matching is case-sensitive and needs exactly
        /// one space after each colon. Being static, it is built once and shared by every instance.
        /// </summary>
        private static readonly Regex disabledRegex = new Regex(@".*""Name"": ""AccountEnabled"",\s*""NewValue"": "".*false.*""");

        /// <summary>
        /// Resolves one row's UserId to a principal, or null when none matches; used by the
        /// orphaned user summary for both disable and delete actors.
        /// </summary>
        private async Task<PrincipalInfo> GetPrincipalInfo(AuditData auditData, int tenantId)
        {
            return (await _principalRepository.GetPrincipalsByLoginNames(tenantId, new List<string>()
            {
                    auditData.UserId
            })).FirstOrDefault();
        }
    }
}
