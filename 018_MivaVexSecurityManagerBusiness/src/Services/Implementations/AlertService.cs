/*
 * Reads and writes a tenant's alert instances at four scopes: global, site, SharePoint object and
 * user. Reads hand the caller's site or subordinate permissions to the repository and map each
 * entry to a DTO with AutoMapper; the combined read runs all four scopes at once and merges them.
 * Each insert-or-update path checks the caller's permission first and throws
 * AlertCreationException if it fails. It then runs the shared core, which ensures principals,
 * stamps each entry with a scope-specific hash and writes entries plus mailing-list rows. The
 * site, object and user paths then link the integers the core returns to their target. The
 * remaining methods pass execution counts, history, resolution and disabling straight to the
 * repository, always with CancellationToken.None.
 */
using MivaVex.SecurityManager.Business.Alerts.HashGenerator;
using MivaVex.SecurityManager.Business.Alerts.HashGenerator.Implementations;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Exceptions.Alerts;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.TableTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class AlertService : IAlertService
    {
        private readonly IAlertRepository _alertRepository;
        private readonly IAlertPrincipalService _alertPrincipalService;
        private readonly IMapper _mapper;

        public AlertService(IAlertRepository alertRepository, IAlertPrincipalService alertPrincipalService, IMapper mapper)
        {
            _alertRepository = alertRepository;
            _alertPrincipalService = alertPrincipalService;
            _mapper = mapper;
        }



        /// <summary>
        /// Builds site and subordinate permission objects set to PointRBSBasePermissionsEnum.All
        /// instead of reading them from a caller's security context, so the result does not depend
        /// on who is calling.
        /// </summary>
        public Task<IEnumerable<AlertInstanceDTO>> GetAllAlertInstances(int tenantId)
        {
            var sitePermissions = new PointUserSitePermissions { PointRolePermissions = Base.Enums.PointRBSBasePermissionsEnum.All };
            var subordinatesPermissions = new PointUserSubordinates { PointRolePermissions = Base.Enums.PointRBSBasePermissionsEnum.All };

            return getAllAlertInstancesInternal(tenantId, sitePermissions, subordinatesPermissions);
        }

        public Task<IEnumerable<AlertInstanceDTO>> GetAllAlertInstances(int tenantId, IPointSecurityContext pointSecurityContext)
        {
            return getAllAlertInstancesInternal(tenantId, pointSecurityContext.GetSitePermissions(tenantId), pointSecurityContext.GetSubordinates(tenantId));
        }

        /// <summary>
        /// All four repository reads are started before any is awaited, so they run concurrently.
        /// If any task faults, Task.WhenAll rethrows and no partial list is returned.
        /// </summary>
        private async Task<IEnumerable<AlertInstanceDTO>> getAllAlertInstancesInternal(int tenantId, PointUserSitePermissions sitePermissions, PointUserSubordinates subordinatesPermissions)
        {
            List<AlertInstanceDTO> result = new List<AlertInstanceDTO>();

            // The site permissions object is also passed as the PointUserPermissionsBase that the
            // global read checks for HasGlobalWriteAccess.
            Task<IEnumerable<AlertInstanceDTO>> allGlobalInstancesTask = GetAllGlobalAlertInstances(tenantId, sitePermissions);
            Task<IEnumerable<SiteAlertInstanceDTO>> allSiteInstancesTask = GetAllSiteAlertInstances(tenantId, sitePermissions);
            Task<IEnumerable<SpObjectAlertInstanceDTO>> allSpObjectInstancesTask = GetAllSpObjectAlertInstances(tenantId, sitePermissions);
            Task<IEnumerable<UserAlertInstanceDTO>> allUserAlertInstancesTask = GetAllUserAlertInstances(tenantId, subordinatesPermissions);

            await Task.WhenAll(allGlobalInstancesTask, allSiteInstancesTask, allSpObjectInstancesTask, allUserAlertInstancesTask);

            // Reading .Result cannot block here because WhenAll has completed every task. The
            // merged order is global, site, SpObject, then user instances.
            result.AddRange(allGlobalInstancesTask.Result);
            result.AddRange(allSiteInstancesTask.Result);
            result.AddRange(allSpObjectInstancesTask.Result);
            result.AddRange(allUserAlertInstancesTask.Result);

            return result;
        }

        public async Task<IEnumerable<AlertInstanceDTO>> GetAllGlobalAlertInstances(int tenantId, PointUserPermissionsBase pointBasePermission, AlertScopeEnum? globalScope = null)
        {
            // A caller without global write access gets an empty list rather than an exception, so
            // the combined read still returns the other scopes.
            if (!pointBasePermission.HasGlobalWriteAccess)
                return new List<AlertInstanceDTO>();

            // A null globalScope sends an empty scope list, while a value sends a one-element list
            // such as { globalScope.Value }.
            var entries = await _alertRepository.GetAllGlobalAlertInstances(tenantId, 
                                                                            globalScope == null ? new List<AlertScopeEnum>() : new List<AlertScopeEnum>() { globalScope.Value },
                                                                            CancellationToken.None);

            // Select is deferred, so each DTO is mapped when the caller enumerates the sequence.
            // In the combined read that happens inside AddRange.
            return entries.Select(gai => _mapper.Map<AlertInstanceDTO>(gai));
        }

        public async Task<IEnumerable<SiteAlertInstanceDTO>> GetAllSiteAlertInstances(int tenantId, PointUserSitePermissions targetSites)
        {
            var entries = await _alertRepository.GetSiteAlertInstances(tenantId, targetSites, CancellationToken.None);
            return entries.Select(sai => _mapper.Map<SiteAlertInstanceDTO>(sai));
        }

        public async Task<IEnumerable<SpObjectAlertInstanceDTO>> GetAllSpObjectAlertInstances(int tenantId, PointUserSitePermissions targetSites)
        {
            var entries = await _alertRepository.GetAllSpObjectAlertInstances(tenantId, targetSites, CancellationToken.None);
            return entries.Select(sai => _mapper.Map<SpObjectAlertInstanceDTO>(sai));
        }

        public async Task<IEnumerable<SpObjectAlertInstanceDTO>> GetSpecificSpObjectAlertInstances(int tenantId, PointUserSitePermissions targetSites, int spObjectId)
        {
            // Narrows the result to a single spObjectId while still passing the caller's site
            // permissions to the repository.
            var entries = await _alertRepository.GetSpecificSpObjectAlertInstances(tenantId, targetSites, spObjectId, CancellationToken.None);
            return entries.Select(sai => _mapper.Map<SpObjectAlertInstanceDTO>(sai));
        }

        public async Task<IEnumerable<UserAlertInstanceDTO>> GetAllUserAlertInstances(int tenantId, PointUserSubordinates subordinatesPermissions)
        {
            var entries = await _alertRepository.GetAllUserAlertInstances(tenantId, subordinatesPermissions, CancellationToken.None);
            return entries.Select(sai => _mapper.Map<UserAlertInstanceDTO>(sai));
        }


        /// <summary>Inserts alert instances globaly <para>Automatically checks if User is MivaVex Point Admin</para></summary>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="pointSecurityContext">Point Permission Context</param>
        /// <param name="alertInstances">Alert Instances this method will be adding</param>
        public async Task InsertOrUpdateGlobalAlertInstances(int tenantId, IPointSecurityContext pointSecurityContext, List<ManageAlertInstanceDTO> alertInstances)
        {
            // Checked against base permissions before anything is written, so a refused caller
            // causes no repository calls at all.
            if (!pointSecurityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess)
                throw new AlertCreationException("Only MivaVex Point Admins can create global alerts");

            // The global hash generator is seeded with the tenant only. Unlike the other scopes,
            // no link call follows, and the integers the core returns are discarded.
            await createOrUpdateAlertInstanceCore(tenantId, pointSecurityContext, alertInstances, new GlobalAlertHashGenerator(new AlertHashInfo(tenantId)));
        }

        /// <summary>Inserts alert instances for specified site <para>She be automatically checking if User has permissions to Site</para></summary>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="siteId">Sharepoint Site ID</param>
        /// <param name="pointSecurityContext">Point Permission Context</param>
        /// <param name="alertInstances">Alert Instances this method will be adding</param>
        public async Task InsertOrUpdateSiteAlertInstances(int tenantId, int siteId, IPointSecurityContext pointSecurityContext, List<ManageAlertInstanceDTO> alertInstances)
        {
            if (!pointSecurityContext.GetSitePermissions(tenantId).CanAccessObject(siteId))
                throw new AlertCreationException($"User has no permissions on site {siteId}");

            var alertHashes = await createOrUpdateAlertInstanceCore(tenantId, pointSecurityContext, alertInstances, new SiteAlertHashGenerator(new SiteAlertHashInfo(tenantId, siteId)));
            // Must run after the core call, because it links the integers that
            // InsertOrUpdateAlertInstances returned to this siteId.
            await _alertRepository.InsertSiteAlertInstances(siteId, alertHashes, CancellationToken.None);
        }

        /// <summary>Inserts alert instances for specified spObject</summary>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="siteId">Sharepoint Site ID</param>
        /// <param name="pointSecurityContext">Point Permission Context</param>
        /// <param name="alertInstances">Alert Instances this method will be adding</param>
        public async Task InsertOrUpdateSpObjectAlertInstances(int tenantId, int siteId, int spObjectId, IPointSecurityContext pointSecurityContext, List<ManageAlertInstanceDTO> alertInstances)
        {
            // Access is checked on the site, not on spObjectId itself. A caller with access to
            // siteId may therefore manage alerts for any object id passed with it.
            if (!pointSecurityContext.GetSitePermissions(tenantId).CanAccessObject(siteId))
                throw new AlertCreationException($"User has no permissions on site {siteId}");

            var alertHashes = await createOrUpdateAlertInstanceCore(tenantId, pointSecurityContext, alertInstances, new SpObjectHashGenerator(new SpObjectAlertHashInfo(tenantId, siteId, spObjectId)));
            // Links the returned integers to the pair (siteId, spObjectId).
            await _alertRepository.InsertSpObjectAlertInstances(siteId, spObjectId, alertHashes, CancellationToken.None);
        }

        /// <summary>Inserts alert instances for specified user</summary>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="userId">Sharepoint User ID</param>
        /// <param name="pointSecurityContext">Point Permission Context</param>
        /// <param name="alertInstances">Alert Instances this method will be adding</param>
        public async Task InsertOrUpdateUserAlertInstances(int tenantId, int userId, IPointSecurityContext pointSecurityContext, List<ManageAlertInstanceDTO> alertInstances)
        {
            // User-scope writes are allowed only for users found in the caller's subordinates.
            if (!pointSecurityContext.GetSubordinates(tenantId).CanAccessObject(userId))
                throw new AlertCreationException($"User has no permissions for user {userId}");

            var alertHashes = await createOrUpdateAlertInstanceCore(tenantId, pointSecurityContext, alertInstances, new UsersHashGenerator(new UserAlertHashInfo(tenantId, userId)));
            await _alertRepository.InsertUserAlertInstances(userId, alertHashes, CancellationToken.None);
        }

        /// <summary>
        /// Shared write path for every scope. The injected hash generator is the only thing that
        /// differs per scope, and the return value is whatever the repository returns for the
        /// upsert.
        /// </summary>
        private async Task<IEnumerable<int>> createOrUpdateAlertInstanceCore(int tenantId, IPointSecurityContext pointSecurityContext, List<ManageAlertInstanceDTO> alertInstances, IAlertHashGenerator hashGenerator)
        {
            //Get User
            var currentUser = pointSecurityContext.GetUser(tenantId);

            //Transform input for database 
            var newOrUpdateAlertEntries = new List<NewOrUpdatedAlertInstanceEntry>();
            // Collects one row per resolved mailing principal, each tied to its alert by AlertHash
            // rather than by an id.
            var mailingList = new List<AlertMailingListEntry>();


            // Runs before the loop because the mailing-list lookups below resolve people pickers
            // through the principals ensured here.
            var alertPrincipalIds = await _alertPrincipalService.EnsureAlertPrincipalsAndTransformFilterValues(tenantId, alertInstances);

            foreach (var newInstance in alertInstances)
            {
                // AfterMap overwrites AlertHash from only Type and Scope plus the generator's
                // seed. For example, two inputs in one site call with the same Type and Scope get
                // the same hash.
                var entry = _mapper.Map<ManageAlertInstanceDTO, NewOrUpdatedAlertInstanceEntry>(newInstance,
                                                 opt => opt.AfterMap((src, dest) =>
                                                     {
                                                         dest.AlertHash = hashGenerator.GenerateHashKey(src.Type, src.Scope);
                                                         return;
                                                     }));

                newOrUpdateAlertEntries.Add(entry);

                // Mailing rows are built only when HasSpecificMailingUsers is true. A people
                // picker that GetEnsuredPrincipal cannot resolve (null) is skipped without an
                // error.
                if (newInstance.HasSpecificMailingUsers)
                {
                    foreach (var peoplePicker in newInstance.SpecificUsersMailList)
                    {
                        PrincipalInfo foundMail = alertPrincipalIds.GetEnsuredPrincipal(peoplePicker);
                        if (foundMail != null)
                            mailingList.Add(new AlertMailingListEntry() { PrincipalId = foundMail.PrincipalID, AlertHash = entry.AlertHash });
                    }
                }
            }

            // Entries and mailing rows go to the repository in one call together with the current
            // user.
            return await _alertRepository.InsertOrUpdateAlertInstances(tenantId, currentUser, newOrUpdateAlertEntries, mailingList, CancellationToken.None);
        }

        public Task<AlertInstanceExecutionCountResult> GetNumberOfTimesAlertInstancesExecuted(IEnumerable<int> alertIds, DateTime timePeriodToCheckUTC)
        {
            return _alertRepository.GetNumberOfTimesAlertInstancesExecuted(alertIds, timePeriodToCheckUTC, CancellationToken.None);
        }

        public Task<IEnumerable<NewAlertHistoryResultEntry>> InsertExecutedAlerts(IEnumerable<NewAlertHistoryEntry> executedAlerts)
        {
            return _alertRepository.InsertExecutedAlerts(executedAlerts, CancellationToken.None);
        }

        /// <summary>
        /// Active notifications are filtered by both site permissions and subordinates in a single
        /// repository call.
        /// </summary>
        public async Task<IEnumerable<AlertNotificationDTO>> GetActiveAlertNotifications(int tenantId, IPointSecurityContext pointSecurityContext)
        {
            PointUserSitePermissions sitePermissions = pointSecurityContext.GetSitePermissions(tenantId);
            PointUserSubordinates userSubordinates = pointSecurityContext.GetSubordinates(tenantId);
            var entries = await _alertRepository.GetActiveAlerts(tenantId, sitePermissions, userSubordinates, CancellationToken.None);
            return entries.Select(x => _mapper.Map<AlertNotificationDTO>(x));
        }

        public Task ResolveAlerts(Base.DTO.Users.UserDto user, ResolveAlertDTO alertsToResolve)
        {
            // The resolution time is taken from the server clock in UTC when the call is made, not
            // supplied by the caller.
            return _alertRepository.ResolveAlerts(user.Id, alertsToResolve.AlertInstanceHistoryIds, alertsToResolve.Comment, DateTime.UtcNow, CancellationToken.None);
        }

        public Task DisableAlerts(Base.DTO.Users.UserDto user, IEnumerable<int> alertIds)
        {
            // Disabling is recorded with the acting user's Id and the current UTC time.
            return _alertRepository.DisableAlerts(user.Id, alertIds, DateTime.UtcNow, CancellationToken.None);
        }
    }
}
