/*
 * Copies one tenant's directory users, licenses, managers, directory roles and deletions from
 * Microsoft Graph into the SQL database, then stores license counters and an activity report.
 * SyncUsers starts the Graph fetches for roles, SKUs, deleted users and hard-deleted users in
 * parallel, reads the users already in the database, and streams user pages through a dataflow
 * pipeline. Each filtered page goes to four consumers: user insertion, license collection, manager
 * collection, and a helper that checks the database users against what was fetched. The fetch
 * methods and blocks fill private lists, and the database writes that read those lists run only
 * after every block and task has finished. Timings and counts go into _userSyncOperationData under
 * a lock on that object and are sent as one telemetry event whether or not the run fails.
 */
using Microsoft.Graph;
using MivaVex.SecurityManager.Base.DTO.Licenses;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.DeltaLinks;
using MivaVex.SecurityManager.Office365UsersWorker.Database;
using MivaVex.SecurityManager.Office365UsersWorker.Model;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Model.Beta.Reports;
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using ApplicationTelemetryService = MivaVex.SecurityManager.Base.ApplicationTelemetry.IApplicationTelemetryService;
using String = System.String;

namespace MivaVex.SecurityManager.Office365UsersWorker
{
    /// <summary>
    /// Holds the results of one run in private lists that the fetch methods and dataflow blocks
    /// fill and the later database methods read. Nothing clears the lists that are appended to, so
    /// a second SyncUsers call on the same instance would start with the first run's entries.
    /// </summary>
    class AADUserSyncManager
    {
        /// <summary>
        /// Passed as the tenant parameter to every stored procedure, and used to load and save the
        /// directory-objects delta link.
        /// </summary>
        private readonly int _tenantId;
        /// <summary>
        /// Filled by fetchSubscribedSkus. getLicenses and handleLicensesOfDeletedUsers drop any
        /// assigned license whose SKU is not in this list, and countLicenseTypes maps SKU ids to
        /// part numbers through it.
        /// </summary>
        private List<SKUInfo> _subscribedSkuInfos = new List<SKUInfo>();
        /// <summary>
        /// Replaced by fetchDirectoryRoles with every role returned, including roles without
        /// members, and written by insertOrUpdateDirectoryRoles.
        /// </summary>
        private List<DirectoryRole> _directoryRoles = new List<DirectoryRole>();
        /// <summary>
        /// Role memberships whose member is a user. The group memberships below are kept apart, and
        /// both lists are passed together to SqlHelper.UpdatePrincipalRoles.
        /// </summary>
        private readonly List<UserRole> _userRoles = new List<UserRole>();
        private readonly List<UserRole> _groupRoles = new List<UserRole>();
        /// <summary>
        /// Holds one entry per user and subscribed SKU, or a single entry with a null SkuId for a
        /// user with no assigned licenses. The license block appends to it, and
        /// insertOrUpdateAssignedLicenses and countLicenseTypes read it.
        /// </summary>
        private List<UserLicenseAssignment> _userLicenseAssignments = new List<UserLicenseAssignment>();
        /// <summary>
        /// Holds one entry per fetched user, with the manager id set only when the manager is a
        /// user object.
        /// </summary>
        private List<UserManager> _userManagers = new List<UserManager>();
        private List<MsGraphUser> _deletedUsers = new List<MsGraphUser>();
        /// <summary>
        /// Keyed by the deleted user's id as a string. handleLicensesOfDeletedUsers parses each key
        /// into a Guid and compares it with the Guid's string form.
        /// </summary>
        private Dictionary<string, List<AssignedLicense>> _licensesOfDeletedUsers = new Dictionary<string, List<AssignedLicense>>();
        /// <summary>
        /// Ids reported deleted since the stored delta link. They are merged with the database
        /// users missing from the directory before the soft delete.
        /// </summary>
        private List<Guid> _hardDeletedUserIds = new List<Guid>();
        /// <summary>
        /// The new delta link returned with the hard-deleted ids. It is saved only after the soft
        /// delete has run, so a run that fails earlier leaves the stored link unchanged.
        /// </summary>
        private string _deltaLink = string.Empty;
        private readonly DeltaRepository _deltaRepository;
        /// <summary>
        /// Loader for roles, SKUs, deleted users, hard-deleted users and incomplete users. The
        /// loader below, built with the true flag, is used only for the paged user stream.
        /// </summary>
        private readonly ITenantGraphLoader _tenantGraphLoader;
        private readonly ITenantGraphLoader _tenantGraphLoaderBetaEndpoint;
        private readonly IGroupGraphLoader _groupGraphLoader;
        private readonly IPointRolesService _pointRolesService;
        private readonly IPrincipalService _principalService;
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        private readonly ApplicationTelemetryService _applicationTelemetryService;
        /// <summary>
        /// Run statistics that become the telemetry event. The object also serves as the lock for
        /// counter updates from the tasks, the dataflow blocks and the timing continuation.
        /// </summary>
        private readonly UserSyncOperationData _userSyncOperationData;
        /// <summary>
        /// Started at the beginning of SyncUsers. The page-completion continuation reads it, and
        /// the finally block stops it for the total duration.
        /// </summary>
        private Stopwatch _sw;
        /// <summary>
        /// Per-run progress counters. They are updated under the lock on _userSyncOperationData,
        /// not under a lock of their own.
        /// </summary>
        private readonly ProgressInfo _progressInfo;

        /// <summary>
        /// Builds every Graph loader from the same authentication context. The database-facing
        /// services are stored as given, and the delta repository is created here.
        /// </summary>
        public AADUserSyncManager(int tenantId, IPointAuthenticationContext authenticationContext, IPointRolesService pointRolesService, IPrincipalService principalService, ISystemPrincipalsService systemPrincipalsService, ApplicationTelemetryService applicationTelemetryService)
        {
            this._tenantId = tenantId;
            this._progressInfo = new ProgressInfo();
            this._tenantGraphLoader = GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(authenticationContext, false);
            this._tenantGraphLoaderBetaEndpoint = GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(authenticationContext, true);
            this._groupGraphLoader = GraphLoaderFactory.GetGraphLoader<IGroupGraphLoader>(authenticationContext, false);
            this._pointRolesService = pointRolesService;
            this._principalService = principalService;
            this._systemPrincipalsService = systemPrincipalsService;
            this._applicationTelemetryService = applicationTelemetryService;
            this._deltaRepository = new DeltaRepository();
            // Seeded with the tenant id so the telemetry event identifies the tenant even when the
            // run fails early.
            this._userSyncOperationData = new UserSyncOperationData
            {
                TenantId = _tenantId
            };
        }

        /// <summary>
        /// Runs the whole synchronization as an ordered sequence: parallel fetches and the user
        /// pipeline first, then the database steps that depend on their complete results. On
        /// failure it records the message and rethrows.
        /// </summary>
        public async Task SyncUsers()
        {
            _userSyncOperationData.StartTime = DateTime.UtcNow;
            _sw = new Stopwatch();
            _sw.Start();
            try
            {
                // Each call returns at its first await, so these Graph requests run during the
                // database read and the user pipeline below. Each task writes only its own fields,
                // and all four are awaited together with the pipeline's end blocks.
                Task fetchDirectoryRolesTask = fetchDirectoryRoles();
                Task fetchSubscribedSkusTask = fetchSubscribedSkus();
                Task fetchDeletedUsersTask = fetchDeletedUsers();
                Task fetchHardDeletedUsersTask = fetchHardDeletedUsers();

                //when we are sure there are no deleted users, perform updating (we do not want to update deleted users as actual users)
                var existingUsersHelper = new FilterNonExistentAadUsersHelper(getAllUsersInDatabase());

                // The SKU list must be complete before the first page reaches getLicenses, which
                // filters every assigned license against it. Without this await, licenses could be
                // dropped because the list was still being filled.
                await fetchSubscribedSkusTask;
                // insertUsers adds each batch's external users to this count, and later the
                // deleted users as well, so it starts from zero here.
                ExternalUsers = 0;

                // Produces the tenant's user pages from the loader created with the true flag.
                ISourceBlock<IGraphServiceUsersCollectionPage> pagesDataFlow = _tenantGraphLoaderBetaEndpoint.GetAllTenantUsersDataFlow();

                // Drops principals the system-principals service marks as ignored. Where is lazy,
                // so each of the four consumers behind the broadcast block enumerates the page and
                // runs this filter on its own.
                var usersDataFlow = new TransformBlock<IGraphServiceUsersCollectionPage, IEnumerable<User>>(page => page.Where(user => !_systemPrincipalsService.ShouldIgnorePrincipal(user.UserPrincipalName)));
                // A null cloning function makes the block hand the same filtered sequence to every
                // linked target.
                var broadcastBlock = new BroadcastBlock<IEnumerable<User>>(null);

                // With default options each ActionBlock handles one page at a time. Appends to
                // _userLicenseAssignments and _userManagers therefore happen serially within their
                // own block.
                var getLicensesTransformBlock = new ActionBlock<IEnumerable<User>>(users => getLicenses(users));
                var getManagersTransformBlock = new ActionBlock<IEnumerable<User>>(users => getManagers(users));
                // The helper was built from the database principals and sees every fetched page.
                // After all pages, its results choose the users whose licenses are cleared and who
                // are soft deleted.
                var getUsersNotInAADBlock = new ActionBlock<IEnumerable<User>>(users => existingUsersHelper.Filter(users));

                // Converts each page to MsGraphUser objects, which the next block writes to the
                // database page by page.
                var usersTransformBlock = new TransformBlock<IEnumerable<User>, List<MsGraphUser>>(page =>
                    toMsGraphUsers(page));
                var insertUsersDataFlow = new ActionBlock<List<MsGraphUser>>(users => insertUsers(users));

                //link blocks
                pagesDataFlow.LinkTo(usersDataFlow, new DataflowLinkOptions { PropagateCompletion = true });
                // With PropagateCompletion, completion or a fault of the page source flows through
                // every link. Each end block's Completion then finishes only after the last page,
                // or faults, and the fault surfaces from Task.WhenAll.
                usersDataFlow.LinkTo(broadcastBlock, new DataflowLinkOptions { PropagateCompletion = true });

                // The broadcast block fans each page out to insertion, license collection, manager
                // collection and the helper.
                broadcastBlock.LinkTo(usersTransformBlock, new DataflowLinkOptions { PropagateCompletion = true });
                broadcastBlock.LinkTo(getLicensesTransformBlock, new DataflowLinkOptions { PropagateCompletion = true });
                broadcastBlock.LinkTo(getManagersTransformBlock, new DataflowLinkOptions { PropagateCompletion = true });
                broadcastBlock.LinkTo(getUsersNotInAADBlock, new DataflowLinkOptions { PropagateCompletion = true });

                usersTransformBlock.LinkTo(insertUsersDataFlow, new DataflowLinkOptions { PropagateCompletion = true });

                //after pagesDataFlow are completed, add time of the operation to counter
                await pagesDataFlow.Completion.ContinueWith(task =>
                {
                    // The continuation runs when the page source completes, faulted or not. It
                    // records the overall stopwatch's time since SyncUsers started, which also
                    // includes the database read of existing principals.
                    lock (_userSyncOperationData)
                    {
                        _userSyncOperationData.FetchUsersDurationInSeconds += _sw.Elapsed.TotalSeconds;
                    }
                });

                // Waits for the ends of all four pipeline branches and the three remaining fetch
                // tasks. Every step below reads the lists these fill, so none of them may start
                // before this point.
                await Task.WhenAll(insertUsersDataFlow.Completion, getLicensesTransformBlock.Completion, getManagersTransformBlock.Completion, getUsersNotInAADBlock.Completion, fetchDirectoryRolesTask, fetchDeletedUsersTask, fetchHardDeletedUsersTask);

                //processing after the fetch is completed

                //update managers
                updateManagers();

                //insert roles info data into database               
                await insertOrUpdateDirectoryRoles();

                //insert assigned licenses info for each user in database                
                insertOrUpdateAssignedLicenses(existingUsersHelper.GetAllUsersNotFoundOnAAD().Select(x => x.PrincipalGuid));

                //insert / update deleted users (users lost even from soft delete)
                insertOrUpdateDeletedUsers();

                //update hard deleted users
                updateHardDeletedUsers(existingUsersHelper.GetAllUsersNotFoundOnAADNotMarkedAsDeletedInDatabase().Select(x => x.PrincipalGuid));

                //handle incomplete users
                Stopwatch stIncompleteUsers = Stopwatch.StartNew();

                // Runs after the managers, roles, licenses, deleted users and hard deletes above
                // have been written, so its database query reads the rows this run has just
                // stored.
                await handleIncompleteUsersAsync();

                stIncompleteUsers.Stop();
                // Assigned rather than added, since this step runs once per sync.
                _userSyncOperationData.FetchIncompleteUsersDurationInSeconds = stIncompleteUsers.Elapsed.TotalSeconds;

                // Computed only now, after every page's license entries have been collected. The
                // report step that follows catches and logs its own errors, so it never fails the
                // sync.
                countLicenseTypes();
                await getM365ActiveUserDetail();
            }
            catch (Exception e)
            {
                // Newlines are flattened so the message stays on one line in the telemetry event.
                // The bare throw keeps the original stack trace.
                _userSyncOperationData.Error = e.Message.Replace(Environment.NewLine, " ");
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the event always carries the total
                // duration and any error text.
                _sw.Stop();
                _userSyncOperationData.DurationInSeconds = _sw.Elapsed.TotalSeconds;
                _applicationTelemetryService.TrackEvent(_userSyncOperationData.ToTelemetryEvent());
            }
        }

        /// <summary>
        /// Recomputes every license counter from zero using the collected assignments. A user is
        /// counted once per plan family however many SKUs map to that family: one user holding two
        /// SKUs that both map to E3 adds 1 to E3LicensedUsers, and a user with one E3 and one E5
        /// SKU adds 1 to each.
        /// </summary>
        private void countLicenseTypes()
        {
            resetLicenseCounters();

            //WE WANT SEPARATE COUNTERS FOR EACH LICENSETYPE - DO NOT USE TO OBTAIN LIST OF DIFFERENT LICENSES OF ONE USER!
            TotalUsers = _userLicenseAssignments.Select(x => x.UserID).Distinct().Count();

            // Needs a real SKU, AccountEnabled exactly true and a user who is not deleted; a null
            // AccountEnabled counts as disabled. TotalUsers above counts users with no licenses or
            // at least one subscribed one. A user whose assigned licenses are all unsubscribed has
            // no entry and is left out of both counts.
            LicensedUsers = _userLicenseAssignments.Where(x => x.SkuId != null && x.AccountEnabled == true && !x.IsDeleted).Select(x => x.UserID).Distinct().Count();

            // Maps SKU id strings to part numbers, keeping the first part number seen for a
            // repeated id. The keys use Guid.ToString so they match SkuId.ToString below.
            Dictionary<string, string> skuPartNumbers = new Dictionary<string, string>();
            foreach (SKUInfo skuInfo in _subscribedSkuInfos)
            {
                if (!skuPartNumbers.ContainsKey(skuInfo.SkuID.ToString()))
                {
                    skuPartNumbers[skuInfo.SkuID.ToString()] = skuInfo.SkuPartNumber;
                }
            }

            // Groups each user's SKU ids. Entries with a null SkuId, which stand for users without
            // licenses, add no plan.
            Dictionary<Guid, List<string>> userIdWithLicenses = new Dictionary<Guid, List<string>>();
            foreach (UserLicenseAssignment licenseAssignment in _userLicenseAssignments)
            {
                if (licenseAssignment.SkuId != null)
                {
                    if (!userIdWithLicenses.ContainsKey(licenseAssignment.UserID))
                    {
                        userIdWithLicenses[licenseAssignment.UserID] = new List<string>();
                    }

                    userIdWithLicenses[licenseAssignment.UserID].Add(licenseAssignment.SkuId.ToString());
                }
            }

            foreach (KeyValuePair<Guid, List<string>> pair in userIdWithLicenses)
            {
                HashSet<LicensePlanEnum> licensePlanTypes = new HashSet<LicensePlanEnum>();
                foreach (string skuId in pair.Value)
                {
                    // The lookup finds every key because getLicenses stores only SKU ids present
                    // in _subscribedSkuInfos, the list this dictionary was built from.
                    LicensePlanEnum licenseType = AccountSkuHelper.GetLicensePlan(skuPartNumbers[skuId]);
                    licensePlanTypes.Add(licenseType);
                }

                E1LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.E1) ? 1 : 0;
                E3LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.E3) ? 1 : 0;
                E5LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.E5) ? 1 : 0;
                AADP1LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.AADP1) ? 1 : 0;
                AADP2LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.AADP2) ? 1 : 0;
                A1LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.A1) ? 1 : 0;
                A3LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.A3) ? 1 : 0;
                A5LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.A5) ? 1 : 0;
                F1LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.F1) ? 1 : 0;
                M365F3LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.M365F3) ? 1 : 0;
                O365F3LicensedUsers += licensePlanTypes.Contains(LicensePlanEnum.O365F3) ? 1 : 0;
            }
        }

        /// <summary>
        /// Also zeroes TotalUsers and LicensedUsers, which countLicenseTypes then assigns directly
        /// while it adds to the per-plan counters.
        /// </summary>
        private void resetLicenseCounters()
        {
            TotalUsers = LicensedUsers = E1LicensedUsers = E3LicensedUsers = E5LicensedUsers = AADP1LicensedUsers = AADP2LicensedUsers = A1LicensedUsers = A3LicensedUsers = A5LicensedUsers = F1LicensedUsers = M365F3LicensedUsers = O365F3LicensedUsers = 0;
        }

        /// <summary>
        /// These counters stay at zero until SyncUsers reaches countLicenseTypes. After a run that
        /// fails earlier, they keep their previous values.
        /// </summary>
        public int TotalUsers { get; private set; }
        public int LicensedUsers { get; private set; }
        public int E1LicensedUsers { get; private set; }
        public int E3LicensedUsers { get; private set; }
        public int E5LicensedUsers { get; private set; }
        public int AADP1LicensedUsers { get; private set; }
        public int AADP2LicensedUsers { get; private set; }
        public int A1LicensedUsers { get; private set; }
        public int A3LicensedUsers { get; private set; }
        public int A5LicensedUsers { get; private set; }
        public int F1LicensedUsers { get; private set; }
        public int M365F3LicensedUsers { get; private set; }
        public int O365F3LicensedUsers { get; private set; }
        /// <summary>
        /// Accumulated by insertUsers over all pipeline batches and the deleted-user insert, after
        /// being reset at the start of SyncUsers.
        /// </summary>
        public int ExternalUsers { get; private set; }

        /// <summary>
        /// Loads every directory role with its members and splits the memberships into user and
        /// group lists. Ignored principals are skipped before a membership is recorded.
        /// </summary>
        private async Task fetchDirectoryRoles()
        {
            Stopwatch sw = Stopwatch.StartNew();

            var roleMembers = await _tenantGraphLoader.GetDirectoryRolesAndMembersAsync();
            _directoryRoles = roleMembers.Keys.ToList();

            foreach (KeyValuePair<DirectoryRole, List<IMsGraphGroupMember>> pair in roleMembers)
            {
                foreach (IMsGraphGroupMember member in pair.Value)
                {
                    if (_systemPrincipalsService.ShouldIgnorePrincipal(member.UserPrincipalName))
                    {
                        continue;
                    }

                    // Member types other than User and Group are dropped. A member id that is not
                    // a GUID makes new Guid throw, which faults this task and fails the sync when
                    // it is awaited.
                    switch (member.Type)
                    {
                        case MsGraphGroupMemberTypeEnum.User:
                            _userRoles.Add(new UserRole
                            {
                                UserId = new Guid(member.Id),
                                RoleId = pair.Key.Id
                            });
                            break;
                        case MsGraphGroupMemberTypeEnum.Group:
                            _groupRoles.Add(new UserRole
                            {
                                UserId = new Guid(member.Id),
                                RoleId = pair.Key.Id
                            });
                            break;
                    }
                }
            }

            sw.Stop();
            lock (_userSyncOperationData)
            {
                _userSyncOperationData.FetchRolesDurationInSeconds += sw.Elapsed.TotalSeconds;
            }
        }

        //return subscribed skus for all users
        private async Task fetchSubscribedSkus()
        {
            // Converts every subscribed SKU into an SKUInfo. The display name and default price
            // come from the part number through AccountSkuHelper.
            Stopwatch sw = Stopwatch.StartNew();

            IList<SubscribedSku> skus = await _tenantGraphLoader.GetSubscribedSkus();
            foreach (SubscribedSku s in skus)
            {
                // A SKU with no SkuId is stored under Guid.Empty.
                _subscribedSkuInfos.Add(new SKUInfo
                {
                    ID = s.Id,
                    SkuID = s.SkuId != null ? s.SkuId.Value : Guid.Empty,
                    SkuPartNumber = s.SkuPartNumber,
                    DisplayName = AccountSkuHelper.GetSkuDisplayName(s.SkuPartNumber),
                    AppliesTo = s.AppliesTo,
                    CapabilityStatus = s.CapabilityStatus,
                    ConsumedUnits = s.ConsumedUnits,
                    PrepaidUnitsEnabled = s.PrepaidUnits?.Enabled,
                    PrepaidUnitsSuspended = s.PrepaidUnits?.Suspended,
                    PrepaidUnitsWarning = s.PrepaidUnits?.Warning,
                    LicensePrice = AccountSkuHelper.GetSkuDefaultPrice(s.SkuPartNumber),
                });
            }

            sw.Stop();
            lock (_userSyncOperationData)
            {
                _userSyncOperationData.FetchLicensesDurationInSeconds += sw.Elapsed.TotalSeconds;
            }
        }


        /// <summary>
        /// Records license assignments for one page. It increments the progress counter once per
        /// user and adds its own time to the license duration, which fetchSubscribedSkus also adds
        /// to.
        /// </summary>
        private void getLicenses(IEnumerable<User> users)
        {
            Stopwatch sw = Stopwatch.StartNew();
            foreach (User user in users)
            {
                lock (_userSyncOperationData)
                {
                    _progressInfo.LicensesProcessed++;
                }

                // A user without licenses still gets one entry with a null SkuId. That entry
                // counts the user in TotalUsers and sends a null-SKU row to the database.
                if (user.AssignedLicenses == null || !user.AssignedLicenses.Any())
                {
                    _userLicenseAssignments.Add(new UserLicenseAssignment
                    {
                        UserID = new Guid(user.Id),
                        AccountEnabled = user.AccountEnabled,
                        IsDeleted = user.DeletedDateTime != null,
                        SkuId = null
                    });
                    continue;
                }

                // Licenses whose SKU is not subscribed are skipped, so a user whose licenses are
                // all unsubscribed ends up with no entry at all.
                foreach (AssignedLicense assignedLicense in user.AssignedLicenses)
                {
                    if (assignedLicense.SkuId != null)
                    {
                        //only allow licenses that exist in the database (subscribed only)
                        if (_subscribedSkuInfos.Any(s => s.SkuID == assignedLicense.SkuId.Value))
                        {
                            _userLicenseAssignments.Add(new UserLicenseAssignment
                            {
                                UserID = new Guid(user.Id),
                                SkuId = assignedLicense.SkuId.Value,
                                AccountEnabled = user.AccountEnabled,
                                IsDeleted = user.DeletedDateTime != null
                            });
                        }
                    }
                }
            }

            sw.Stop();
            lock (_userSyncOperationData)
            {
                _userSyncOperationData.FetchLicensesDurationInSeconds += sw.Elapsed.TotalSeconds;
            }
        }

        /// <summary>
        /// Records one manager entry per user of a page. The users come from the page as returned
        /// by Graph, and no extra request is made here.
        /// </summary>
        private void getManagers(IEnumerable<User> users)
        {
            Stopwatch sw = Stopwatch.StartNew();

            foreach (User user in users)
            {
                lock (_userSyncOperationData)
                {
                    _progressInfo.ManagersProcessed++;
                }

                UserManager userManager = new UserManager
                {
                    UserID = new Guid(user.Id)
                };
                // Only a manager that is a User object sets ManagerID. If there is no manager or
                // it is another directory object type, ManagerID is left at its default.
                var owner = user.Manager as User;
                if (owner != null)
                {
                    userManager.ManagerID = new Guid(owner.Id);
                }

                _userManagers.Add(userManager);
            }

            sw.Stop();
            lock (_userSyncOperationData)
            {
                _userSyncOperationData.FetchManagersDurationInSeconds += sw.Elapsed.TotalSeconds;
            }
        }

        /// <summary>
        /// Converts a page to MsGraphUser. A user whose conversion throws is logged and skipped,
        /// and the rest of the page is still returned.
        /// </summary>
        private List<MsGraphUser> toMsGraphUsers(IEnumerable<User> page)
        {
            List<MsGraphUser> result = new List<MsGraphUser>();

            //transform AAD users to MSGraphUsers
            foreach (User user in page)
            {
                try
                {
                    result.Add(new MsGraphUser(user));
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, $"Unable to transform user {user.UserPrincipalName}.");
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the soft-deleted users and then the licenses of deleted users from the same
        /// loader. The licenses are read only after the deleted-user request has completed.
        /// </summary>
        private async Task fetchDeletedUsers()
        {
            Stopwatch st = Stopwatch.StartNew();
            // Duplicates are removed according to MsGraphUser's equality before the count is
            // recorded.
            _deletedUsers = (await _tenantGraphLoader.GetDeletedUsers()).Distinct().ToList();
            _licensesOfDeletedUsers = _tenantGraphLoader.GetLicensesOfDeletedUsers();
            st.Stop();

            lock (_userSyncOperationData)
            {
                // Assigned rather than added, because this runs once per sync.
                _userSyncOperationData.NumberOfDeletedUsers = _deletedUsers.Count;
                _progressInfo.DeletedUsersFetched += _deletedUsers.Count;
                _userSyncOperationData.FetchDeletedUsersDurationInSeconds += st.Elapsed.TotalSeconds;
            }
        }

        /// <summary>
        /// Asks Graph for users hard-deleted since the stored directory-objects delta link. If no
        /// link is stored, it passes a null link with the current UTC time.
        /// </summary>
        private async Task fetchHardDeletedUsers()
        {
            Stopwatch st = Stopwatch.StartNew();
            IDeltaLink link = _deltaRepository.GetDeltaLink(_tenantId, DeltaLinkTypeEnum.DirectoryObjects);
            Tuple<string, List<Guid>> result = await _tenantGraphLoader.GetAllHardDeletedUsers(link?.DeltaLink, link?.CreatedOn ?? DateTime.UtcNow);
            // Kept only in memory here. insertOrUpdateDeltaLink persists it after the soft delete
            // has succeeded.
            _deltaLink = result.Item1;
            _hardDeletedUserIds = result.Item2;
            st.Stop();

            lock (_userSyncOperationData)
            {
                _userSyncOperationData.NumberOfHardDeletedUsers = _hardDeletedUserIds.Count;
                _progressInfo.HardDeletedUsersFetched += _hardDeletedUserIds.Count;
                _userSyncOperationData.FetchHardDeletedUsersDurationInSeconds += st.Elapsed.TotalSeconds;
            }
        }

        /// <summary>
        /// Writes one list of users through the tenant-users stored procedure. It is called for
        /// every pipeline batch and once more for the deleted users, and both paths add to
        /// NumberOfDiscoveredUsers, UsersFetched and ExternalUsers.
        /// </summary>
        private void insertUsers(List<MsGraphUser> allUsers)
        {
            lock (_userSyncOperationData)
            {
                _userSyncOperationData.NumberOfDiscoveredUsers += allUsers.Count;
                _progressInfo.UsersFetched += allUsers.Count;
                ExternalUsers += allUsers.Count(x => x.ExternalUser);
            }

            // The whole batch write is timed as database work. BatchInsert gets 1000 in the
            // argument position where the other calls pass DatabaseManager.DefaultCommandTimeout.
            executeDBSyncOperation(() =>
                DatabaseManager.BatchInsert(1000, allUsers, "[dbo].[InsertOrUpdateTenantUsers]", (sqlCmdManager, batch) =>
                {
                    SqlCommand command = sqlCmdManager.Create();
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.Add("@TenantId", System.Data.SqlDbType.Int).Value = _tenantId;
                    // Duplicate users within each batch are removed according to MsGraphUser's
                    // equality before the table-valued parameter is built.
                    command.Parameters.Add("@TableVariable", System.Data.SqlDbType.Structured).Value = batch.Distinct().CopyToTable();

                    using (SqlDataReader resultReader = command.ExecuteReader())
                    {
                        while (resultReader.Read())
                        {
                            string type = resultReader.GetString(0);
                            int rowsAffected = resultReader.GetInt32(1);

                            // Each result row pairs an action name with a row count. INSERT rows
                            // add to the new-user count, UPDATE rows to the updated-user count,
                            // and any other action is ignored.
                            switch (type)
                            {
                                case "INSERT":
                                    _userSyncOperationData.NumberOfNewUsers += rowsAffected;
                                    break;
                                case "UPDATE":
                                    _userSyncOperationData.NumberOfUpdatedUsers += rowsAffected;
                                    break;
                            }
                        }

                        // Reads past the result rows so errors raised later by the procedure are
                        // not lost.
                        DatabaseManager.CheckSqlReaderForRemainingErrors(resultReader);
                    }
                })
            );
        }

        /// <summary>
        /// Writes the role definitions and then the user and group role memberships. Point roles
        /// are recalculated only after both writes have finished.
        /// </summary>
        private async Task insertOrUpdateDirectoryRoles()
        {
            executeDBSyncOperation(() =>
            {
                DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[InsertOrUpdateDirectoryRoles]", manager =>
                {
                    var command = manager.Create();
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.Add("@TenantId", System.Data.SqlDbType.Int).Value = _tenantId;
                    // The projection maps each role to the principal columns: the role id parsed
                    // as a Guid, its description as AuthenticationType, its template id as
                    // EntityId, and a security-group claim built from the role id.
                    command.Parameters.Add("@DirectoryRoles", System.Data.SqlDbType.Structured).Value =
                        _directoryRoles.Select(d => new
                        {
                            PrincipalID = Guid.Parse(d.Id),
                            PrincipalName = d.DisplayName,
                            AuthenticationType = d.Description,
                            TenantID = _tenantId,
                            EntityId = d.RoleTemplateId,
                            EntityClaim = O365Utils.GetNameWithClaimsForPrincipal(d.Id, PrincipalTypeEnum.SecurityGroup),
                        }).CopyToTable();
                    command.ExecuteNonQuery();
                });

                SqlHelper.UpdatePrincipalRoles(_tenantId, _userRoles, _groupRoles);
            });

            // Called outside executeDBSyncOperation, so its time is not added to the database sync
            // duration.
            await _pointRolesService.RecalculatePointRoles();
        }

        /// <summary>
        /// Stores the subscribed SKUs first and then every principal license row. The license rows
        /// refer only to SKU ids from that subscribed list.
        /// </summary>
        private void insertOrUpdateAssignedLicenses(IEnumerable<Guid> usersNotFoundInAAD)
        {
            executeDBSyncOperation(() =>
            {
                DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[Crawl].[InsertOrUpdateSubscribedSKUs]", manager =>
                {
                    var command = manager.Create();
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.Add("@TenantID", System.Data.SqlDbType.Int).Value = _tenantId;
                    command.Parameters.Add("@SubscribedSKUs", System.Data.SqlDbType.Structured).Value = _subscribedSkuInfos.CopyToTable();
                    command.ExecuteNonQuery();
                });

                // Drops the enabled and deleted flags, which only the counters use. The database
                // rows carry just the user id and SKU id.
                List<UserLicenseAssignmentDTO> dbAssignments = _userLicenseAssignments.Select(t => new UserLicenseAssignmentDTO { SkuId = t.SkuId, UserID = t.UserID }).ToList();
                // Adds rows for deleted users and for database users missing from the directory,
                // so their stored licenses are replaced too.
                List<UserLicenseAssignmentDTO> licensesOfDeletedUsers = handleLicensesOfDeletedUsers(dbAssignments.Select(x => x.UserID).ToList(), usersNotFoundInAAD);
                dbAssignments.AddRange(licensesOfDeletedUsers);

                DatabaseManager.BatchInsert(DatabaseManager.DefaultCommandTimeout, dbAssignments, "[Crawl].[InsertOrUpdatePrincipalLicenses]", (sqlCmdManager, batch) =>
                {
                    SqlCommand command = sqlCmdManager.Create();
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.Add("@TenantID", System.Data.SqlDbType.Int).Value = _tenantId;
                    command.Parameters.Add("@PrincipalLicenses", System.Data.SqlDbType.Structured).Value = batch.CopyToTable();
                    command.ExecuteNonQuery();
                });
            });
        }

        /// <summary>
        /// Builds extra license rows for users that the page pipeline did not produce. For example,
        /// a deleted user with one subscribed SKU and one unsubscribed SKU gets a single row with
        /// the subscribed SKU, and a deleted user with only unsubscribed SKUs gets one row with a
        /// null SkuId.
        /// </summary>
        private List<UserLicenseAssignmentDTO> handleLicensesOfDeletedUsers(List<Guid> processedUserGuids, IEnumerable<Guid> usersNotFoundInAAD)
        {
            List<UserLicenseAssignmentDTO> result = new List<UserLicenseAssignmentDTO>();

            //license helper for license assigned for users that have they account deleted.
            foreach (string lodUserId in _licensesOfDeletedUsers.Keys)
            {
                Guid lodGuid = new Guid(lodUserId);
                // Users already covered by the fetched assignments are skipped so they do not get
                // a second set of rows.
                if (!processedUserGuids.Contains(lodGuid))
                {
                    List<UserLicenseAssignmentDTO> assignments = new List<UserLicenseAssignmentDTO>();
                    foreach (AssignedLicense assignedLicense in _licensesOfDeletedUsers[lodUserId])
                    {
                        if (assignedLicense.SkuId != null)
                        {
                            //only allow licenses that exist in the database (subscribed only)
                            if (_subscribedSkuInfos.Any(s => s.SkuID == assignedLicense.SkuId.Value))
                            {
                                assignments.Add(new UserLicenseAssignmentDTO
                                {
                                    UserID = lodGuid,
                                    SkuId = assignedLicense.SkuId.Value
                                });
                            }
                        }
                    }

                    // The null-SKU row records that the user holds no subscribed license.
                    if (!assignments.Any())
                    {
                        result.Add(new UserLicenseAssignmentDTO { UserID = lodGuid, SkuId = null });
                    }
                    else
                    {
                        result.AddRange(assignments);
                    }
                }
            }

            // Every database user missing from the directory that has no deleted-user license
            // entry gets one null-SKU row.
            foreach (Guid userNotInAAD in usersNotFoundInAAD)
            {
                if (!_licensesOfDeletedUsers.ContainsKey(userNotInAAD.ToString()))
                {
                    result.Add(new UserLicenseAssignmentDTO { UserID = userNotInAAD, SkuId = null });
                }
            }

            return result;
        }

        /// <summary>
        /// Marks the OneDrive sites of soft-deleted users as deleted, then upserts those users
        /// through insertUsers. Both steps are timed as database work.
        /// </summary>
        private void insertOrUpdateDeletedUsers()
        {
            executeDBSyncOperation(() =>
                {
                    softDeleteUserOneDrives(_deletedUsers);
                    insertUsers(_deletedUsers);
                }
            );
        }

        /// <summary>
        /// Soft-deletes the missing users and then saves the new delta link. Because the link is
        /// saved last, a failure in the soft delete keeps the old link for the next run.
        /// </summary>
        private void updateHardDeletedUsers(IEnumerable<Guid> usersNotFoundInAAD)
        {
            executeDBSyncOperation(() =>
                {
                    softDeleteHardDeletedUsersAndOneDrives(usersNotFoundInAAD);
                    insertOrUpdateDeltaLink();
                }
            );
        }

        private void softDeleteHardDeletedUsersAndOneDrives(IEnumerable<Guid> usersNotFoundInAAD)
        {
            // Skips the procedure call when there are no hard-deleted ids and no missing users.
            if (_hardDeletedUserIds.Count <= 0 && !usersNotFoundInAAD.Any())
                return;

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[SoftDeleteHardDeletedUsersAndOneDrives]", sqlCmdManager =>
            {
                SqlCommand command = sqlCmdManager.Create();
                command.CommandType = System.Data.CommandType.StoredProcedure;

                command.Parameters.Add("@TenantID", System.Data.SqlDbType.Int).Value = _tenantId;
                // Merges both id sources and removes duplicates, so a user reported by both is
                // sent once.
                command.Parameters.Add("@UniqueIdentifierCollectionTable", System.Data.SqlDbType.Structured).Value = _hardDeletedUserIds.Concat(usersNotFoundInAAD).Distinct().Select(x => new { Id = x }).CopyToTable();

                command.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Saves the link with the current UTC time as CreatedOn. fetchHardDeletedUsers passes that
        /// time back on the next run.
        /// </summary>
        private void insertOrUpdateDeltaLink()
        {
            _deltaRepository.InsertOrUpdateDataLink(new DeltaLinkDTO { TenantID = _tenantId, DeltaLink = _deltaLink, DeltaLinkType = DeltaLinkTypeEnum.DirectoryObjects, CreatedOn = DateTime.UtcNow });
        }

        /// <summary>
        /// Marks as deleted the tenant's OneDrive site collections whose name equals a deleted
        /// user's display name and whose owner is a principal of this tenant with no SiteID.
        /// DeletedOn is set to the user's deletion time.
        /// </summary>
        private void softDeleteUserOneDrives(IEnumerable<MsGraphUser> result)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, @"
                UPDATE dbo.ConnectedSiteCollections
                    SET State = @state, DeletedOn = @deletedOn
                FROM
                    dbo.Principals p
                    JOIN dbo.ConnectedSiteCollections cs ON p.PrincipalID = cs.SiteOwnerPrincipalID AND p.SiteID IS NULL AND p.TenantID = @tenantId AND cs.TenantID = @tenantId
                WHERE
                    cs.Name = @name AND cs.Type = @oneDriveSiteType", sqlCmdManager =>
            {
                SqlCommand command = sqlCmdManager.Create();

                // One command is reused for all users, so the parameters are cleared and added
                // again for each user.
                foreach (MsGraphUser user in result)
                {
                    command.Parameters.Clear();
                    // A user without a deletion time runs no update.
                    if (user.DeletedDateTime != null)
                    {
                        command.Parameters.Add("@name", System.Data.SqlDbType.NVarChar).Value = user.DisplayName;
                        command.Parameters.Add("@deletedOn", System.Data.SqlDbType.DateTime).Value = user.DeletedDateTime.Value;
                        command.Parameters.Add("@tenantId", System.Data.SqlDbType.Int).Value = _tenantId;
                        command.Parameters.Add("@state", System.Data.SqlDbType.Int).Value = (int)SiteStateEnum.Deleted;
                        command.Parameters.Add("@oneDriveSiteType", System.Data.SqlDbType.Int).Value = (int)SiteTypeEnum.OneDrive;

                        command.ExecuteNonQuery();
                    }
                }
            });
        }

        /// <summary>
        /// Sends every collected manager entry through the manager stored procedure in batches.
        /// </summary>
        private void updateManagers()
        {
            executeDBSyncOperation(() =>
                DatabaseManager.BatchInsert(DatabaseManager.DefaultCommandTimeout, _userManagers, "[Crawl].[UpdatePrincipalManager]", (sqlCmdManager, batch) =>
                {
                    SqlCommand command = sqlCmdManager.Create();
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.Add("@TenantID", System.Data.SqlDbType.Int).Value = _tenantId;
                    command.Parameters.Add("@PrincipalManagers", System.Data.SqlDbType.Structured).Value = batch.CopyToTable();
                    command.ExecuteNonQuery();
                })
            );
        }

        //WARNING - this method should only be used for effective performance mesaure of DB updates that are not accessing Graph or any type of external data source
        private void executeDBSyncOperation(Action a)
        {
            // Times only the database work passed in. If the action throws, the exception
            // propagates before the duration is added.
            Stopwatch st = Stopwatch.StartNew();
            a.Invoke();
            st.Stop();

            lock (_userSyncOperationData)
            {
                _userSyncOperationData.DbSyncDurationInSeconds += st.Elapsed.TotalSeconds;
            }
        }

        #region Incomplete users

        /// <summary>
        /// Asks the database for incomplete users, reloads them from Graph, and writes the result.
        /// The Graph call is skipped when the database returns none, and the update is skipped when
        /// Graph returns nothing.
        /// </summary>
        private async Task handleIncompleteUsersAsync()
        {
            List<string> incompleteUsers = getIncompleteUsers();
            if (incompleteUsers.Count > 0)
            {
                // Each requested id maps to a user, or to null. updateIncompleteUsers treats a
                // null value as a deleted user.
                Dictionary<string, MsGraphUser> incompleteUserInfo = await _tenantGraphLoader.GetUsersDataAsync(incompleteUsers, true);
                if (incompleteUserInfo.Count > 0)
                    updateIncompleteUsers(incompleteUserInfo);
            }
        }

        /// <summary>
        /// Reads the tenant's principals of the SharePoint user type for the helper that compares
        /// them with the fetched users.
        /// </summary>
        private List<PrincipalInDatabase> getAllUsersInDatabase()
        {
            var principalsInDB = new List<PrincipalInDatabase>();
            var principalTypes = new List<int> { (int)PrincipalTypeEnum.SharePointUser };

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[GetAllPrincipals]", sqlCmdManager =>
            {
                var command = sqlCmdManager.Create();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.Add("@TenantId", System.Data.SqlDbType.Int).Value = _tenantId;
                command.Parameters.Add("@PrincipalTypes", System.Data.SqlDbType.Structured).Value = principalTypes.CopyToTable();

                using (var resultReader = command.ExecuteReader())
                {
                    while (resultReader.Read())
                    {
                        // Column 7 is the deleted flag, column 0 the database id and column 8 the
                        // directory GUID.
                        bool isDeleted = resultReader.GetBoolean(7);

                        //to avoid problems with Followed Sites pages
                        if (!resultReader.IsDBNull(8))
                        {
                            // Rows without a directory GUID were skipped by the null check above,
                            // so every kept principal can be matched by GUID.
                            int dbId = resultReader.GetInt32(0);
                            Guid aadGuid = resultReader.GetGuid(8);

                            principalsInDB.Add(new PrincipalInDatabase { DbID = dbId, PrincipalGuid = aadGuid, IsDeleted = isDeleted });
                        }
                    }

                    DatabaseManager.CheckSqlReaderForRemainingErrors(resultReader);
                }
            });

            return principalsInDB;
        }

        /// <summary>
        /// Returns the ids of incomplete users from the database. Ids that the system-principals
        /// service ignores are left out, the same filter that is applied to the fetched pages.
        /// </summary>
        private List<string> getIncompleteUsers()
        {
            List<string> incompleteUsers = new List<string>();

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[GetIncompleteUsers]", sqlCmdManager =>
            {
                var command = sqlCmdManager.Create();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.Add("@TenantId", System.Data.SqlDbType.Int).Value = _tenantId;

                using (var resultReader = command.ExecuteReader())
                {
                    while (resultReader.Read())
                    {
                        string userId = resultReader.GetString(0);
                        //skip system accounts
                        if (_systemPrincipalsService.ShouldIgnorePrincipal(userId))
                            continue;
                        incompleteUsers.Add(userId);
                    }

                    DatabaseManager.CheckSqlReaderForRemainingErrors(resultReader);
                }
            });

            return incompleteUsers;
        }

        private void updateIncompleteUsers(Dictionary<string, MsGraphUser> incompleteUserInfo)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[UpdateIncompleteUsers]", sqlCmdManager =>
            {
                var command = sqlCmdManager.Create();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.Add("@TenantId", System.Data.SqlDbType.Int).Value = _tenantId;
                command.Parameters.Add("@DeletedUsers", System.Data.SqlDbType.Structured).Value =
                    incompleteUserInfo.Where(x => x.Value == null).Distinct().Select(x => new { Id = x.Key }).CopyToTable();

                command.Parameters.Add("@UpdatedUsers", System.Data.SqlDbType.Structured).Value = incompleteUserInfo.Where(x => x.Value != null).Distinct().Select(x => x.Value).CopyToTable();
                command.ExecuteNonQuery();
            });
        }

        #endregion

        /// <summary>
        /// Loads the 180-day active-user report, maps user principal names to principal ids, and
        /// stores at most one detail row per principal. Any exception is logged and swallowed so
        /// this step never fails the sync.
        /// </summary>
        private async Task getM365ActiveUserDetail()
        {
            try
            {
                List<Office365ActiveUserDetail> reportData = (await _groupGraphLoader.GetReportDataAsync<Office365ActiveUserDetail>(ReportDateRangeEnum.D180)).ToList();
                if (reportData.IsNullOrEmpty())
                {
                    return;
                }

                // The mapping is requested for every name in the report. Names that are not valid
                // mail addresses are filtered out only in the loop below.
                Dictionary<string, int> idMapping = await _principalService.GetPrincipalIdsForUsernames(_tenantId, reportData.Select(t => t.UserPrincipalName).ToList());
                List<string> unknownUsers = new List<string>();
                Dictionary<int, Microsoft365ActiveUserDetailDTO> o365Info = new Dictionary<int, Microsoft365ActiveUserDetailDTO>();
                foreach (Office365ActiveUserDetail userDetail in reportData.Where(x => x.UserPrincipalName.IsValidMail()))
                {
                    if (!idMapping.ContainsKey(userDetail.UserPrincipalName))
                    {
                        //user does not exist - is most likely an external user
                        unknownUsers.Add(userDetail.UserPrincipalName);
                        continue;
                    }

                    // When several report rows map to the same principal, the first one is kept.
                    if (!o365Info.ContainsKey(idMapping[userDetail.UserPrincipalName]))
                    {
                        o365Info.Add(idMapping[userDetail.UserPrincipalName], new Microsoft365ActiveUserDetailDTO
                        {
                            PrincipalId = idMapping[userDetail.UserPrincipalName],
                            ReportRefreshDate = userDetail.ReportRefreshDate,
                            ExchangeLastActivityDate = userDetail.ExchangeLastActivityDate,
                            ExchangeLicenseAssignDate = userDetail.ExchangeLicenseAssignDate,
                            HasExchangeLicense = userDetail.HasExchangeLicense,
                            HasOneDriveLicense = userDetail.HasOneDriveLicense,
                            HasSharePointLicense = userDetail.HasSharePointLicense,
                            HasSkypeForBusinessLicense = userDetail.HasSkypeForBusinessLicense,
                            HasTeamsLicense = userDetail.HasTeamsLicense,
                            HasYammerLicense = userDetail.HasYammerLicense,
                            OneDriveLastActivityDate = userDetail.OneDriveLastActivityDate,
                            OneDriveLicenseAssignDate = userDetail.OneDriveLicenseAssignDate,
                            SharePointLastActivityDate = userDetail.SharePointLastActivityDate,
                            SharePointLicenseAssignDate = userDetail.SharePointLicenseAssignDate,
                            SkypeForBusinessLastActivityDate = userDetail.SkypeForBusinessLastActivityDate,
                            SkypeForBusinessLicenseAssignDate = userDetail.SkypeForBusinessLicenseAssignDate,
                            TeamsLastActivityDate = userDetail.TeamsLastActivityDate,
                            TeamsLicenseAssignDate = userDetail.TeamsLicenseAssignDate,
                            YammerLastActivityDate = userDetail.YammerLastActivityDate,
                            YammerLicenseAssignDate = userDetail.YammerLicenseAssignDate
                        });
                    }
                }

                if (unknownUsers.Count > 0)
                {
                    // Logs the number of unmatched names with up to five examples instead of one
                    // entry per user.
                    LogManager.WriteError($"Found {unknownUsers.Count} unknown users while checking Office365ActiveUserDetail report.\nUsername examples: {String.Join(", ", unknownUsers.Take(5))}");
                }

                SqlHelper.InsertOrUpdateM365ActiveUserDetail(_tenantId, o365Info.Values);
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);
            }
        }

        /// <summary>
        /// Counters updated under the lock on _userSyncOperationData by the fetch methods and
        /// blocks.
        /// </summary>
        private class ProgressInfo
        {
            public int UsersFetched { get; set; }
            public int DeletedUsersFetched { get; set; }
            public int HardDeletedUsersFetched { get; set; }
            public int LicensesProcessed { get; set; }
            public int ManagersProcessed { get; set; }
            public int AdminRolesProcessed { get; set; }
        }
    }
}
