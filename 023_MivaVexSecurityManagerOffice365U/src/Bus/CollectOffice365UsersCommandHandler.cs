/*
 * Runs a user sync for one tenant when a bus command arrives. The handler asks the database
 * whether the tenant may be refreshed, loads the tenant, and publishes an in-progress notice. It
 * then runs the directory user sync through an app-only context and stores the outcome and
 * per-license user counts through SqlHelper. Last, it publishes a return command with the
 * resulting timestamps. Both success and failure end in that final notice, but a tenant that is
 * not due returns with no final notice.
 */
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Office365UsersWorker.Database;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.WorkerUtils;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Office365UsersWorker.Bus
{
    public class CollectOffice365UsersCommandHandler : ICommandBusHandler<CollectOffice365UsersCommand>
    {
        private readonly ICommandBus _bus;
        private readonly IPointRolesService _pointRolesService;
        private readonly ITenantRepository _tenantRepository;
        private readonly IPrincipalService _principalService;
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        private readonly IApplicationTelemetryService _applicationTelemetryService;

        public CollectOffice365UsersCommandHandler(
            ICommandBus bus,
            IPointRolesService pointRolesService,
            ITenantRepository tenantRepository,
            IPrincipalService principalService,
            ISystemPrincipalsService systemPrincipalsService,
            IApplicationTelemetryService applicationTelemetryService)
        {
            _bus = bus;
            _pointRolesService = pointRolesService;
            _tenantRepository = tenantRepository;
            _principalService = principalService;
            _systemPrincipalsService = systemPrincipalsService;
            _applicationTelemetryService = applicationTelemetryService;
        }

        /// <summary>
        /// The return inside the try skips the final publish. Any exception after the gate ends in
        /// a Failed row and still reaches the final publish.
        /// </summary>
        public async Task Handle(CollectOffice365UsersCommand command)
        {
            string errorMessage = null;
            // Starts as the command's value and is replaced only when a tenants-table update
            // returns a result.
            DateTime? lastSync = command.LastRefresh;
            DateTime? lastSuccessfulExecutedOn = null;
            SyncStatusResult syncStatus = null;
            try
            {
                // A null LastRefresh reads as a first run, so the thread is blocked for 60,000 ms
                // (one minute) before the gate is checked.
                if (command?.LastRefresh == null)
                {
                    Thread.Sleep(1000 * 60 * 1);
                }

                // The stored procedure decides whether a refresh may run; when it returns false
                // nothing is written or published.
                if (SqlHelper.ShouldCollectUsers(command.TenantId))
                {
                    TenantInfo tenant = await _tenantRepository.GetTenantByDatabaseId(command.TenantId);
                    // Taken before the sync so the in-progress notice and a failed run can still
                    // report the last good sync time.
                    lastSuccessfulExecutedOn = tenant.UsersLastSuccessfulSyncExecutedOn;

                    // The in-progress notice carries the values from before this run, not new
                    // ones.
                    await _bus.Publish(new CollectOffice365UsersReturnCommand(command.TenantId, (int)SyncStatusEnum.InProgress, lastSync, lastSuccessfulExecutedOn), QueueNames.ApplicationQueue);

                    var aadUserSyncMgr = new AADUserSyncManager(command.TenantId, PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenant.TenantId), _pointRolesService, _principalService, _systemPrincipalsService, _applicationTelemetryService);
                    await aadUserSyncMgr.SyncUsers();

                    // Written only after SyncUsers completes; syncStatus then holds the new
                    // LastSync and LastSuccessfulSync times.
                    syncStatus = SqlHelper.UpdateTenantsTable(command.TenantId, LastCrawlStatusEnum.Success, null);

                    // Metrics are stored only on success, using the counts the sync manager
                    // collected during SyncUsers.
                    SqlHelper.UpdateUserTenantMetrics(command.TenantId, aadUserSyncMgr.TotalUsers, aadUserSyncMgr.LicensedUsers, aadUserSyncMgr.E1LicensedUsers,
                         aadUserSyncMgr.E3LicensedUsers, aadUserSyncMgr.E5LicensedUsers, aadUserSyncMgr.AADP1LicensedUsers, aadUserSyncMgr.AADP2LicensedUsers, aadUserSyncMgr.A1LicensedUsers, aadUserSyncMgr.A3LicensedUsers, aadUserSyncMgr.A5LicensedUsers, aadUserSyncMgr.F1LicensedUsers, aadUserSyncMgr.O365F3LicensedUsers, aadUserSyncMgr.M365F3LicensedUsers, aadUserSyncMgr.ExternalUsers);
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex);

                // The stored reason is cut to 512 characters, while errorMessage keeps the full
                // text for the return command.
                syncStatus = SqlHelper.UpdateTenantsTable(command.TenantId, LastCrawlStatusEnum.Failed, ex.Message);
                // A non-null errorMessage is the only sign of failure in the final notice.
                errorMessage = ex.Message;
            }
            finally
            {
                // If the failure update itself throws, syncStatus stays null and the command's
                // original LastRefresh is reported.
                lastSync = syncStatus == null ? lastSync : syncStatus.LastSync;
                // On failure LastSuccessfulSync is null, so the tenant's earlier value is kept;
                // for example a previous good sync time survives a failed run.
                lastSuccessfulExecutedOn = syncStatus?.LastSuccessfulSync ?? lastSuccessfulExecutedOn;
            }

            try
            {
                // The status field is Success in both outcomes; a failure shows only through
                // errorMessage.
                await _bus.Publish(new CollectOffice365UsersReturnCommand(command.TenantId, (int)SyncStatusEnum.Success, lastSync, lastSuccessfulExecutedOn, errorMessage), QueueNames.ApplicationQueue);
            }
            catch (Exception ex)
            {
                // A publish failure is only logged and is not rethrown to the bus.
                LogManager.WriteException(ex);
            }
        }

        public int GetMessagePriority()
        {
            return 0;
        }
    }
}
