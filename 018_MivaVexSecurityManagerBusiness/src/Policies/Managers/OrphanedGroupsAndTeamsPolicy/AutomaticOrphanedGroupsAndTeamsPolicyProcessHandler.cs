/*
 * Automatically assigns a new owner to each group flagged for having too few owners, then reports
 * how each violation should proceed. Candidates come first from the database: the group's current
 * owners are loaded, and the enabled, non-deleted manager of one of them is chosen, preferring the
 * most recent login. Groups still without a candidate fall back to audit entries for owner
 * removals from the past week, using removed owners' managers in newest-first order. Each chosen
 * owner is applied through a group-owners backend action and then confirmed by re-reading the
 * owners. Each group ends as resolved for its new owner, awaiting review by point admins after a
 * failed add, or awaiting review by the configured resolvers when no candidate was found.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Policies.Actions;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Managers.OrphanedGroupsAndTeamsPolicy
{
    public class AutomaticOrphanedGroupsAndTeamsPolicyProcessHandler : IOrphanedGroupsProcessHandler
    {
        /// <summary>
        /// Audit operation name that getAuditData filters on, so only owner-removal records are
        /// read.
        /// </summary>
        private const string REMOVE_OWNER_FROM_GROUP = "remove owner from group";

        /// <summary>
        /// DatabaseId is used for every repository and resolver call, while TenantId is used for
        /// the audit query and the action's TenantGuid.
        /// </summary>
        private readonly TenantInfo _tenantInfo;
        private readonly OrphanedGroupsAndTeamsPolicyOptions _policyOptions;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IAuditService _auditService;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IPolicyActionManagerFactory _policyActionManagerFactory;
        private readonly IPolicyResolversService _policyResolversService;
        private readonly IMapper _mapper;

        public AutomaticOrphanedGroupsAndTeamsPolicyProcessHandler(TenantInfo tenantInfo,
                                                                   OrphanedGroupsAndTeamsPolicyOptions policyOptions,
                                                                   IPrincipalRepository principalRepository,
                                                                   IAuditService auditService,
                                                                   IPolicyActionManagerFactory policyActionManagerFactory,
                                                                   IPolicyResolversService policyResolversService,
                                                                   IDateTimeProvider dateTimeProvider,
                                                                   IMapper mapper)
        {
            _tenantInfo = tenantInfo;
            _policyOptions = policyOptions;
            _principalRepository = principalRepository;
            _auditService = auditService;
            _policyActionManagerFactory = policyActionManagerFactory;
            _policyResolversService = policyResolversService;
            _dateTimeProvider = dateTimeProvider;
            _mapper = mapper;
        }

        /// <summary>
        /// Runs the full pipeline in a fixed order: database candidates, audit candidates for the
        /// remaining groups, owner changes, then result building. The returned dictionary is keyed
        /// by each group's SiteId, not by the keys of the input dictionary, and holds one entry per
        /// detected group.
        /// </summary>
        public async Task<Dictionary<int, HandledPolicyViolationInfo>> HandleDetectedPolicyViolations(Dictionary<int, OrphanedGroupPolicyViolationInfo> orphanedGroupPolicyViolationDictionary)
        {
            List<GroupThatViolatesOwnersCount> detectedOrphanedGroups = orphanedGroupPolicyViolationDictionary.Values.Select(x => x.GroupThatViolatesOwnersCount).ToList();

            // Owners found in the database are ranked by their manager's last login, because any
            // current owner's manager is an equally valid choice.
            Dictionary<int, NewOwnerInfo> newGroupOwnersFromDatabaseDictionary = await getNewGroupOwnersFromDataSource(detectedOrphanedGroups,
                                                                                                                        getGroupOwnersFromDatabase,
                                                                                                                        orderManagersByLoginDate: true);

            // Only groups that got no database candidate are passed to the audit lookup, so the
            // two candidate dictionaries never share a SiteId.
            List<GroupThatViolatesOwnersCount> groupsWithMissingOwners = detectedOrphanedGroups.Where(group => !newGroupOwnersFromDatabaseDictionary.ContainsKey(group.SiteId))
                                                                                               .ToList();

            // Login ordering is turned off here so that the newest-first order of the audit
            // records decides the pick.
            Dictionary<int, NewOwnerInfo> newGroupOwnersFromAuditDictionary = await getNewGroupOwnersFromDataSource(groupsWithMissingOwners,
                                                                                                                     getGroupOwnersFromAuditIndex,
                                                                                                                     orderManagersByLoginDate: false);

            // Groups that have no candidate in either dictionary get no entry here; getReturnData
            // reads that as unresolved.
            Dictionary<int, AddGroupOwnerResult> addedOwnersDictionary = await addOwners(orphanedGroupPolicyViolationDictionary,
                                                                                         newGroupOwnersFromDatabaseDictionary,
                                                                                         newGroupOwnersFromAuditDictionary);
            return await getReturnData(detectedOrphanedGroups, addedOwnersDictionary);
        }

        /// <summary>
        /// Shared candidate search: getOwnersFunction supplies owner lists per SiteId, the owners'
        /// managers are loaded in one batch, and tryFindOwnerFromManagers picks one manager per
        /// group. An empty group list returns at once without calling the data source.
        /// </summary>
        private async Task<Dictionary<int, NewOwnerInfo>> getNewGroupOwnersFromDataSource(List<GroupThatViolatesOwnersCount> groups,
                                                                                          Func<List<GroupThatViolatesOwnersCount>,
                                                                                               Task<Dictionary<int, List<PrincipalInfo>>>> getOwnersFunction,
                                                                                          bool orderManagersByLoginDate)
        {
            var newGroupOwnersDictionary = new Dictionary<int, NewOwnerInfo>();

            if (!groups.Any())
            {
                return newGroupOwnersDictionary;
            }

            Dictionary<int, List<PrincipalInfo>> groupOwnersDictionary = await getOwnersFunction(groups);

            // Distinct ids let a user who owns several groups have their manager looked up only
            // once.
            IEnumerable<int> principalIds = groupOwnersDictionary.Values.SelectMany(x => x).Select(x => x.PrincipalID).Distinct();
            Dictionary<int, PrincipalInfo> userManagerDictionary = await getUserManagerDictionary(principalIds);

            groups.ForEach(group =>
            {
                // The indexer expects getOwnersFunction to have added an entry for this group's
                // SiteId, including an empty list when nothing was found.
                List<PrincipalInfo> owners = groupOwnersDictionary[group.SiteId];

                // A group with no usable manager is left out of the result, and
                // HandleDetectedPolicyViolations relies on that absence to spot it.
                if (!tryFindOwnerFromManagers(owners, userManagerDictionary, orderManagersByLoginDate, out NewOwnerInfo newOwnerInfo))
                {
                    return;
                }

                newGroupOwnersDictionary.Add(group.SiteId, newOwnerInfo);
            });
            return newGroupOwnersDictionary;
        }

        /// <summary>
        /// Loads current owners for all groups in one repository call filtered by their
        /// OwnersPrincipalId values. Each group gets a list, empty when none matched. On an
        /// exception, the error is logged and whatever was built so far is returned.
        /// </summary>
        private async Task<Dictionary<int, List<PrincipalInfo>>> getGroupOwnersFromDatabase(List<GroupThatViolatesOwnersCount> groups)
        {
            var groupOwnersDictionary = new Dictionary<int, List<PrincipalInfo>>();

            if (!groups.Any())
            {
                return groupOwnersDictionary;
            }

            try
            {
                List<PrincipalWithHierarchyInfo> groupOwners = await _principalRepository.GetGroupOwners(_tenantInfo.DatabaseId,
                                                                                                         new FilterValue<int>(groups.Select(g => g.OwnersPrincipalId)),
                                                                                                         new FilterValue<int> { 2 },
                                                                                                         FilterValue<int>.AllSelected);

                // Owner records are grouped by RootParentID so they can be matched back to each
                // group through its OwnersPrincipalId.
                var groupOwnersGroupedByOwnersPrincipal = groupOwners.ToLookup(go => go.RootParentID);

                groups.ForEach(group =>
                {
                    groupOwnersDictionary.Add(group.SiteId, new List<PrincipalInfo>());

                    if (!groupOwnersGroupedByOwnersPrincipal.Contains(group.OwnersPrincipalId))
                    {
                        return;
                    }

                    groupOwnersDictionary[group.SiteId].AddRange(groupOwnersGroupedByOwnersPrincipal[group.OwnersPrincipalId]);
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error occurred while getting owners from database");
            }
            return groupOwnersDictionary;
        }

        /// <summary>
        /// Finds users recorded as targets of owner removals for each group's GroupGuid and returns
        /// their user details as candidate owners, keyed by SiteId. As with the database source,
        /// each processed group gets a list, and exceptions are logged instead of thrown.
        /// </summary>
        private async Task<Dictionary<int, List<PrincipalInfo>>> getGroupOwnersFromAuditIndex(List<GroupThatViolatesOwnersCount> groups)
        {
            var groupOwnersDictionary = new Dictionary<int, List<PrincipalInfo>>();

            if (!groups.Any())
            {
                return groupOwnersDictionary;
            }

            try
            {
                List<GroupMembershipChangedAuditData> auditData = getAuditData(groups);

                // TargetUserGuid.Value cannot throw here, because getAuditData keeps only records
                // whose TargetUserGuid has a value.
                IEnumerable<UserInfo> ownerDetails = await _principalRepository.GetUsersDetailsByUserGuid(
                    _tenantInfo.DatabaseId,
                    auditData.Select(x => x.TargetUserGuid.Value).Distinct().ToList());

                // User details without an Id are dropped, and audit records for those users are
                // skipped on the next line.
                var ownerDetailsDictionary = ownerDetails.Where(x => x.Id.HasValue).ToDictionary(x => x.Id.Value, x => x);

                // Guid.Parse is safe because getAuditData already checked GroupID with TryParse.
                // The lookup keeps the newest-first order of the records, so within a group the
                // most recently removed user comes first, and a user removed twice appears twice.
                var groupOwnerGuidsGroupedByGroupGuid = auditData.Where(x => ownerDetailsDictionary.ContainsKey(x.TargetUserGuid.Value))
                                                                 .ToLookup(x => Guid.Parse(x.GroupID), x => ownerDetailsDictionary[x.TargetUserGuid.Value]);

                groups.ForEach(group =>
                {
                    groupOwnersDictionary.Add(group.SiteId, new List<PrincipalInfo>());

                    if (!groupOwnerGuidsGroupedByGroupGuid.Contains(group.GroupGuid))
                    {
                        return;
                    }

                    groupOwnersDictionary[group.SiteId].AddRange(groupOwnerGuidsGroupedByGroupGuid[group.GroupGuid]);
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error occurred while getting owners from audit index");
            }

            return groupOwnersDictionary;
        }

        /// <summary>
        /// Queries the audit service for successful owner removals on the given groups. The window
        /// runs from midnight seven days ago to midnight tomorrow, in UTC. For example, at 15:00 on
        /// day 10 the range is day 3 00:00 to day 11 00:00, so today's records are covered in full.
        /// </summary>
        private List<GroupMembershipChangedAuditData> getAuditData(IEnumerable<GroupThatViolatesOwnersCount> groups)
        {
            AADQueryableProperties query = new AADQueryableProperties
            {
                OrganizationId = _tenantInfo.TenantId,
                Operation = QueryDataMapper.CreateQueryableCollection(new List<string> { REMOVE_OWNER_FROM_GROUP }),
                CreationTime = QueryDataMapper.CreateQueryableRange(_dateTimeProvider.UtcNow.AddDays(-7).Date,
                                                                    _dateTimeProvider.UtcNow.AddDays(1).Date),
                GroupID = QueryDataMapper.CreateQueryableCollection(new List<string>(groups.Select(x => x.GroupGuid.ToString())))
            };

            // Records that failed, have an unparsable GroupID or lack a target user are dropped.
            // Sorting newest first sets the candidate priority for the audit path.
            return
                _auditService.GetAuditReportData<GroupMembershipChangedAuditData, AADQueryableProperties>(query, CancellationToken.None)
                             .Where(x => x.IsSuccess && Guid.TryParse(x.GroupID, out Guid _) && x.TargetUserGuid.HasValue)
                             .OrderByDescending(x => x.CreationTime)
                             .ToList();
        }

        /// <summary>
        /// Maps each owner's principal id to their manager's details. Owners with no manager id, or
        /// whose manager is missing from the active-user query (deleted users are excluded), are
        /// left out. On an exception, the error is logged and the entries gathered so far are
        /// returned.
        /// </summary>
        private async Task<Dictionary<int, PrincipalInfo>> getUserManagerDictionary(IEnumerable<int> principalIds)
        {
            var userMangerDictionary = new Dictionary<int, PrincipalInfo>();

            try
            {
                Dictionary<int, int?> groupOwnerManagerDictionary = await _principalRepository.GetManagerIdsForPrincipalIds(principalIds);

                IEnumerable<UserInfo> userManagerDetails = await _principalRepository.GetAllUsersDetails(_tenantInfo.DatabaseId,
                                                                                                         groupOwnerManagerDictionary.Values.Where(x => x.HasValue)
                                                                                                                                           .Select(x => x.Value),
                                                                                                         CancellationToken.None,
                                                                                                         excludeDeletedUsers: true);
                // Manager details are keyed by PrincipalID so that the manager ids from
                // GetManagerIdsForPrincipalIds can be resolved to full records.
                var managersDictionary = userManagerDetails.ToDictionary(x => x.PrincipalID, x => x);

                groupOwnerManagerDictionary.ForEach(kvp =>
                {
                    if (kvp.Value is null || !managersDictionary.ContainsKey(kvp.Value.Value))
                    {
                        return;
                    }

                    userMangerDictionary.Add(kvp.Key, managersDictionary[kvp.Value.Value]);
                });
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error occurred while getting user managers");
            }
            return userMangerDictionary;
        }

        /// <summary>
        /// Picks the first manager that is not deleted and whose AccountEnabled is not explicitly
        /// false; a null AccountEnabled counts as usable. When login ordering is off, the order of
        /// the owners as given decides the pick.
        /// </summary>
        private bool tryFindOwnerFromManagers(IEnumerable<PrincipalInfo> owners,
                                              Dictionary<int, PrincipalInfo> userManagerDictionary,
                                              bool orderManagersByLoginDate,
                                              out NewOwnerInfo newOwnerInfo)
        {
            newOwnerInfo = null;

            IEnumerable<(PrincipalInfo Manager, PrincipalInfo ManagedUser)> groupOwnerManagers = getGroupOwnerManagers(owners, userManagerDictionary);

            if (orderManagersByLoginDate)
            {
                // Sorts by the manager's LastLoggedIn, most recent first, so the most active
                // manager of any owner wins.
                groupOwnerManagers = groupOwnerManagers.OrderByDescending(x => x.Manager.LastLoggedIn);
            }

            (PrincipalInfo Manager, PrincipalInfo ManagedUser) =
                groupOwnerManagers.FirstOrDefault(x => !x.Manager.IsDeleted && x.Manager.AccountEnabled != false);

            // FirstOrDefault returns a default tuple when nothing matches, so a null Manager means
            // no candidate was found.
            if (!(Manager is null))
            {
                // ManagedUser records which owner's manager was chosen, and it travels with the
                // result into AutomaticallyHandledPolicyViolationInfo.
                newOwnerInfo = new NewOwnerInfo
                {
                    NewOwner = Manager,
                    ManagedUser = ManagedUser
                };

                return true;
            }

            return false;
        }

        /// <summary>
        /// Pairs each owner with their manager and drops owners without one. Two owners who share a
        /// manager both yield that manager, and the order of the owners is preserved.
        /// </summary>
        private IEnumerable<(PrincipalInfo Manager, PrincipalInfo ManagedUser)> getGroupOwnerManagers(IEnumerable<PrincipalInfo> owners,
                                                                                                      Dictionary<int, PrincipalInfo> userManagerDictionary)
        {
            return
                owners.Select(managedUser => userManagerDictionary.TryGetValue(managedUser.PrincipalID, out PrincipalInfo manager)
                                                ? (Manager: manager, ManagedUser: managedUser)
                                                : (Manager: null, ManagedUser: null))
                      .Where(x => x.Manager != null);
        }

        /// <summary>
        /// Applies the chosen owner for each violation and records the outcome per SiteId.
        /// Violations whose group has no candidate are skipped, so they have no entry.
        /// </summary>
        private async Task<Dictionary<int, AddGroupOwnerResult>> addOwners(Dictionary<int, OrphanedGroupPolicyViolationInfo> orphanedGroupPolicyViolationDictionary,
                                                                           Dictionary<int, NewOwnerInfo> groupOwnersFromDatabase,
                                                                           Dictionary<int, NewOwnerInfo> groupOwnersFromAudit)
        {
            var addedOwnersDictionary = new Dictionary<int, AddGroupOwnerResult>();

            // One action manager serves every group in this run. It is built with
            // PolicyActionParameters wrapping a new PointServiceUser.
            IPolicyActionManager<GroupOwnersChangedPolicyActionDTO> actionManager =
                _policyActionManagerFactory.CreateGroupOwnersPolicyActionManager(new PolicyActionParameters(new PointServiceUser()));

            foreach (OrphanedGroupPolicyViolationInfo policyInfo in orphanedGroupPolicyViolationDictionary.Values)
            {
                GroupThatViolatesOwnersCount group = policyInfo.GroupThatViolatesOwnersCount;
                CreatedPolicyViolationResult policyViolation = policyInfo.PolicyViolation;

                if (tryGetOwner(group.SiteId, groupOwnersFromDatabase, groupOwnersFromAudit, out NewOwnerInfo newOwnerInfo))
                {
                    // The entry is added as successful before the action runs, so both the
                    // verification failure and the catch block only need to set the flag to false.
                    addedOwnersDictionary.Add(group.SiteId, new AddGroupOwnerResult { NewOwnerInfo = newOwnerInfo, WasOperationSuccessful = true });

                    try
                    {
                        await actionManager.ExecuteBackendAction(new GroupOwnersChangedPolicyActionDTO
                        {
                            TenantId = _tenantInfo.DatabaseId,
                            TenantGuid = _tenantInfo.TenantId.ToString(),
                            Url = null, // Automatic resolvers dont have url
                            PolicyViolationId = policyViolation.PolicyViolationId,
                            NewOwners = new List<PeoplePickerPrincipalDTO>
                            {
                                _mapper.Map<PrincipalInfo, PeoplePickerPrincipalDTO>(newOwnerInfo.NewOwner)
                            }
                        });

                        // A finished action alone is not trusted as proof. The group's owners are
                        // read back to confirm that the new owner is among them.
                        if (!await wasOwnerAddedToGroupSuccessfully(newOwnerInfo.NewOwner, group))
                        {
                            LogManager.WriteError($"Error while adding user (ID: {newOwnerInfo.NewOwner.PrincipalID}) to group (site ID: {group.SiteId})", includeStackTrace: false);
                            addedOwnersDictionary[group.SiteId].WasOperationSuccessful = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one group is logged and marked, and the loop goes on with
                        // the remaining groups.
                        LogManager.WriteException(ex, $"Error while adding user (ID: {newOwnerInfo.NewOwner.PrincipalID}) to group (site ID: {group.SiteId})");
                        addedOwnersDictionary[group.SiteId].WasOperationSuccessful = false;
                    }
                }
            }

            return addedOwnersDictionary;
        }

        /// <summary>
        /// Re-reads the owners of the group's OwnersPrincipalId with the same filters used for the
        /// initial database lookup. It returns true only if one of them has the new owner's
        /// PrincipalID.
        /// </summary>
        private async Task<bool> wasOwnerAddedToGroupSuccessfully(PrincipalInfo newOwner, GroupThatViolatesOwnersCount group)
        {
            List<PrincipalWithHierarchyInfo> groupOwners = await _principalRepository.GetGroupOwners(
                _tenantInfo.DatabaseId,
                new FilterValue<int> { group.OwnersPrincipalId },
                new FilterValue<int> { 2 },
                FilterValue<int>.AllSelected);

            return groupOwners.Any(owner => owner.PrincipalID == newOwner.PrincipalID);
        }

        /// <summary>
        /// Looks in the database candidates first, then the audit candidates. Because audit
        /// candidates are only searched for groups without a database candidate, at most one of the
        /// two lookups can match.
        /// </summary>
        private bool tryGetOwner(int siteId, Dictionary<int, NewOwnerInfo> groupOwnersFromDatabase, Dictionary<int, NewOwnerInfo> groupOwnersFromAudit, out NewOwnerInfo newOwnerInfo)
        {
            newOwnerInfo = null;

            if (groupOwnersFromDatabase.TryGetValue(siteId, out NewOwnerInfo newOwnerInfoFromDatabase))
            {
                newOwnerInfo = newOwnerInfoFromDatabase;
                return true;
            }

            if (groupOwnersFromAudit.TryGetValue(siteId, out NewOwnerInfo newOwnerInfoFromAudit))
            {
                newOwnerInfo = newOwnerInfoFromAudit;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one result per detected group. Point admins and policy resolvers are fetched once
        /// up front instead of once per group.
        /// </summary>
        private async Task<Dictionary<int, HandledPolicyViolationInfo>> getReturnData(List<GroupThatViolatesOwnersCount> detectedOrphanedGroups, Dictionary<int, AddGroupOwnerResult> groupsWithAddedOwners)
        {
            var resultDictionary = new Dictionary<int, HandledPolicyViolationInfo>();

            var pointAdmins = (await _policyResolversService.GetPointAdmins(_tenantInfo.DatabaseId)).ToList();
            // Resolvers come from the policy options, and the empty list adds no extra principal
            // ids.
            var resolvers = (await _policyResolversService.GetPolicyViolationResolversIdsFromOptions(_tenantInfo.DatabaseId, _policyOptions, new List<int>())).ToList();

            detectedOrphanedGroups.ForEach(group =>
            {
                resultDictionary.Add(group.SiteId, getHandledPolicyViolationInfo(group, groupsWithAddedOwners, pointAdmins, resolvers));
            });

            return resultDictionary;
        }

        private HandledPolicyViolationInfo getHandledPolicyViolationInfo(GroupThatViolatesOwnersCount group,
                                                                         Dictionary<int, AddGroupOwnerResult> groupsWithAddedOwners,
                                                                         List<int> pointAdmins,
                                                                         List<int> resolvers)
        {
            // A group with no entry got no candidate from either source, so it goes to the
            // configured resolvers for manual review, and they are emailed.
            if (!groupsWithAddedOwners.TryGetValue(group.SiteId, out AddGroupOwnerResult addedOwnerResult))
            {
                return new HandledPolicyViolationInfo
                {
                    PolicyViolationStatus = TaskStatusEnum.AwaitingReview,
                    PrincipalIds = resolvers,
                    ShouldSendEmailToPrincipals = true
                };
            }
            else
            {
                if (addedOwnerResult.WasOperationSuccessful)
                {
                    // After a confirmed add, the violation is marked resolved and the new owner is
                    // the only principal to be emailed.
                    return new AutomaticallyHandledPolicyViolationInfo
                    {
                        PolicyViolationStatus = TaskStatusEnum.Resolved,
                        PrincipalIds = new List<int> { addedOwnerResult.NewOwnerInfo.NewOwner.PrincipalID },
                        ShouldSendEmailToPrincipals = true,
                        NewOwnerInfos = new List<NewOwnerInfo> { addedOwnerResult.NewOwnerInfo }
                    };
                }
                else
                {
                    // A failed or unconfirmed add goes to the point admins for review, without
                    // email.
                    return new HandledPolicyViolationInfo
                    {
                        PolicyViolationStatus = TaskStatusEnum.AwaitingReview,
                        PrincipalIds = pointAdmins,
                        ShouldSendEmailToPrincipals = false
                    };
                }
            }
        }

        /// <summary>
        /// This process has a single step, so only step 1 has resolvers: the point admins. Any
        /// other step throws ArgumentOutOfRangeException.
        /// </summary>
        public Task<IEnumerable<int>> GetTaskResolversForNextStep(PolicyViolationInfo activePolicyViolation)
        {
            if (activePolicyViolation.CurrentStep == 1)
            {
                return _policyResolversService.GetPointAdmins(_tenantInfo.DatabaseId);
            }

            throw new ArgumentOutOfRangeException($"Step {activePolicyViolation.CurrentStep} is too big for this orphaned groups resolving process");
        }

        /// <summary>
        /// Kept in line with GetTaskResolversForNextStep, which accepts only step 1.
        /// </summary>
        public int GetTotalNumberOfSteps()
        {
            return 1;
        }
    }
}
