/*
 * Refreshes a tenant's Office 365 groups from a bus command holding group Guids and their
 * caller-supplied refresh times. The handler first asks the database which of those groups need
 * updating and stops if none do. It publishes a "running" return message for each group that has a
 * numeric id, then fetches and saves the groups. It recalculates admin and external-user data for
 * sites whose ownership changed, and records Ok or Error sync status. Finally it publishes a
 * "finished" message per group, whether or not the sync succeeded.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Office365GroupsWorker.Database;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.WorkerUtils;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using MivaVex.SecurityManager.WorkerUtils.Database.Events;
using System.Linq;

namespace MivaVex.SecurityManager.Office365GroupsWorker.Bus
{
    public class CollectOffice365GroupsCommand : ServiceBusCommand
    {
        public int TenantId { get; }

        /// <summary>
        /// Keys are the groups to consider; values are echoed back in the "running" return messages
        /// as LastRefreshTime.
        /// </summary>
        public Dictionary<Guid, DateTime?> GroupIdRefreshDictionary { get; set; }

        public CollectOffice365GroupsCommand(int tenantId)
        {
            TenantId = tenantId;
            GroupIdRefreshDictionary = new Dictionary<Guid, DateTime?>();
        }

        public override string Name => "CollectOffice365GroupsCommand";
    }

    public class CollectOffice365GroupsCommandHandler : ICommandBusHandler<CollectOffice365GroupsCommand>
    {
        /// <summary>
        /// Passed as LoadingState in the return messages: Running before the sync, Finished after
        /// it.
        /// </summary>
        private const int LoadingStateRunning = 4;
        private const int LoadingStateFinished = 3;

        private readonly ICommandBus _bus;
        private readonly ITenantRepository _tenantRepository;
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        private readonly IApplicationTelemetryService _applicationTelemetryService;

        public CollectOffice365GroupsCommandHandler(ICommandBus bus,
            ITenantRepository tenantRepository,
            ISystemPrincipalsService systemPrincipalsService,
            IApplicationTelemetryService applicationTelemetryService)
        {
            _bus = bus;
            _tenantRepository = tenantRepository;
            _systemPrincipalsService = systemPrincipalsService;
            _applicationTelemetryService = applicationTelemetryService;
        }

        public async System.Threading.Tasks.Task Handle(CollectOffice365GroupsCommand command)
        {
            // Each tuple pairs a group Guid (Item1, used as the dictionary key and sync target)
            // with an optional numeric group id (Item2, used as GroupId in return messages).
            var groupsToUpdate = SqlHelper.ShouldUpdateGroups(command.TenantId, command.GroupIdRefreshDictionary.Keys.ToList());

            // With an empty result, no tenant lookup, sync or message happens.
            if (groupsToUpdate.Count <= 0)
            {
                return;
            }

            TenantInfo tenantInfo = await _tenantRepository.GetTenantByDatabaseId(command.TenantId);

            foreach (var item in groupsToUpdate)
            {
                // Groups without a numeric id are still synced below but get no status messages.
                if (item.Item2.HasValue)
                {
                    await _bus.Publish(new CollectOffice365GroupReturnCommand(item.Item2.Value, LoadingStateRunning, command.IsManualTriggered, command.GroupIdRefreshDictionary[item.Item1], null), QueueNames.ApplicationQueue);
                }
            }

            string statusReason = null;
            // Stays null if the sync throws before the fetch returns; the null-conditional call
            // below then yields no new group name.
            Model.UnifiedGroupFetchResult updatedGroups = null;

            try
            {
                // The authentication context uses tenantInfo.TenantId, while the Guid list comes
                // from the filtered groups, not the whole command dictionary.
                var syncManager = new O365GroupSyncManager(command.TenantId, groupsToUpdate.Select(x => x.Item1).ToList(), _systemPrincipalsService, PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenantInfo.TenantId), _applicationTelemetryService);

                updatedGroups = await syncManager.FetchAndSaveGroupsAsync();

                // For each site whose ownership changed through these groups, admin data is
                // recalculated before former administrators are removed from inactive content
                // review. The external-user count is stored in between.
                foreach (var siteId in SqlHelper.GetSitesWithChangedOwnershipsFromGroups(command.TenantId, updatedGroups.GroupsWithChangedOwnership))
                {
                    RoleBasedSecurityEvents.CalculateAndSetAdminDataForSite(siteId);

                    var numExternalUsers = RoleBasedSecurityEvents.CalculateExternalUsersOnSite(siteId);
                    SqlHelper.UpdateNumberOfExternalUsersOnSite(siteId, numExternalUsers);

                    RoleBasedSecurityEvents.RemoveFormerAdministratorsFromInactiveContentReview(tenantInfo.DatabaseId, siteId);
                }

                // Ok is recorded only after the fetch and every site update finish without
                // throwing.
                SqlHelper.SetMultipleSecurityGroupSyncStatus(command.TenantId, groupsToUpdate.Select(x => x.Item1).ToList(), LastCrawlStatusEnum.Ok, null);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so every group in the batch is marked
                // Error and the finished messages below are still sent.
                LogManager.WriteException(ex, string.Empty);
                SqlHelper.SetMultipleSecurityGroupSyncStatus(command.TenantId, groupsToUpdate.Select(x => x.Item1).ToList(), LastCrawlStatusEnum.Error, statusReason);
            }

            // Taken once so every finished message in the batch carries the same refresh time.
            var now = DateTime.UtcNow;
            foreach (var item in groupsToUpdate)
            {
                if (item.Item2.HasValue)
                {
                    string newGroupName = updatedGroups?.GetNewGroupName(item.Item1);
                    await _bus.Publish(
                        new CollectOffice365GroupReturnCommand(item.Item2.Value, LoadingStateFinished, command.IsManualTriggered, now, statusReason, newGroupName), QueueNames.ApplicationQueue);
                }
            }
        }

        public int GetMessagePriority()
        {
            // Always 0 for this handler.
            return 0;
        }
    }
}
