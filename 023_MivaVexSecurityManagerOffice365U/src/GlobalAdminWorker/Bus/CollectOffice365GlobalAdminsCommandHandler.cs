/*
 * Collects a tenant's admin roles when a bus command arrives. A database gate comes first; tenants
 * that are not due return at once with no reply and no role recalculation. Otherwise the
 * admin-role helper runs with an app-only context, and success or failure is recorded through the
 * global-admin SqlHelper. A finally block then always publishes the return command and
 * recalculates point roles, whatever the outcome of the sync.
 */
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker.Database;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.WorkerUtils;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using System;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker.Bus
{
    public class CollectOffice365GlobalAdminsCommandHandler : ICommandBusHandler<CollectOffice365GlobalAdminsCommand>
    {
        private readonly ICommandBus _bus;
        private readonly IPointRolesService _pointRolesService;
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        private readonly IApplicationTelemetryService _applicationTelemetryService;
        private readonly ITenantRepository _tenantRepository;

        public CollectOffice365GlobalAdminsCommandHandler(
            ICommandBus bus,
            ITenantRepository tenantRepository,
            IPointRolesService pointRolesService,
            ISystemPrincipalsService systemPrincipalsService,
            IApplicationTelemetryService applicationTelemetryService)
        {
            _bus = bus;
            _tenantRepository = tenantRepository;
            _pointRolesService = pointRolesService;
            _systemPrincipalsService = systemPrincipalsService;
            _applicationTelemetryService = applicationTelemetryService;
        }

        public async Task Handle(CollectOffice365GlobalAdminsCommand command)
        {
            // The gate sits outside the try/finally, so a skipped tenant gets no return message
            // and no recalculation.
            if (!SqlHelper.ShouldCollectGlobalAdmins(command.TenantID))
            {
                return;
            }
            try
            {
                // The inner catch records the failure and swallows it, so the outer finally runs
                // after both outcomes.
                try
                {
                    TenantInfo tenant = await _tenantRepository.GetTenantByDatabaseId(command.TenantID);

                    var AdminRolesSyncMgr = new AdminRolesSyncHelper(
                        command.TenantID,
                        _systemPrincipalsService,
                        PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenant.TenantId),
                        _applicationTelemetryService);

                    await AdminRolesSyncMgr.CalculateAdminsRoles();

                    // Recorded only after CalculateAdminsRoles completes without throwing.
                    SqlHelper.UpdateTenantsTable(command.TenantID, LastCrawlStatusEnum.Success, null);
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex);
                    // If this failure update throws, the exception leaves Handle after the finally
                    // has run.
                    SqlHelper.UpdateTenantsTable(command.TenantID, LastCrawlStatusEnum.Failed, ex.Message);
                }
            }
            finally
            {
                // If publishing throws, the role recalculation below is skipped and the exception
                // propagates.
                await _bus.Publish(new CollectOffice365GlobalAdminsReturnCommand(command.TenantID), QueueNames.ApplicationQueue);
                // Runs after the return message on every path past the gate.
                await _pointRolesService.RecalculatePointRoles();
            }
        }

        public int GetMessagePriority()
        {
            return 0;
        }
    }
}
