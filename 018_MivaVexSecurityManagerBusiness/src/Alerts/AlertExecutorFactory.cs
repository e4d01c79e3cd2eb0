/*
 * Builds one AlertExecutor per tenant from services injected once into the factory. Each call to
 * CreateNewAlertExecutor adds the tenant id and guid, a fresh CosmosAuditMapper and the static
 * AnalyticsMonitor.Monitor, so executors share the injected services but not the mapper.
 */
using System;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Alerts
{
    /// <summary>
    /// Holds no tenant state, so one factory can serve every tenant.
    /// </summary>
    public class AlertExecutorFactory : IAlertExecutorFactory
    {
        private readonly IAlertService _alertService;
        private readonly IAlertMailManager _alertMailManager;
        private readonly IAlertFactory _alertFactory;
        private readonly IAlertContextFactory _alertContextFactory;
        private readonly IPrincipalService _principalService;
        private readonly IAuditService _auditService;
        private readonly Base.ApplicationTelemetry.IApplicationTelemetryService _applicationTelemetryService;
        
        public AlertExecutorFactory(IAlertService alertService,
                                    IAlertMailManager alertMailManager,
                                    IAlertFactory alertFactory, 
                                    IAlertContextFactory alertContextFactory,
                                    IPrincipalService principalService,
                                    IAuditService auditService,
                                    Base.ApplicationTelemetry.IApplicationTelemetryService applicationTelemetryService)
        {
            _alertService = alertService;
            _alertMailManager = alertMailManager;
            _alertFactory = alertFactory;
            _alertContextFactory = alertContextFactory;
            _principalService = principalService;
            _auditService = auditService;
            _applicationTelemetryService = applicationTelemetryService;
        }
        
        /// <summary>
        /// Each call returns a new executor and nothing is cached: two calls for the same tenant
        /// give two independent instances. The executor later casts the audit service passed here
        /// to CosmosAuditService for its queries.
        /// </summary>
        public IAlertExecutor CreateNewAlertExecutor(int tenantId, Guid tenantGuid)
        {
            return new AlertExecutor(tenantId,
                                     tenantGuid,
                                     _alertFactory,
                                     new CosmosAuditMapper(), 
                                     _alertService,
                                     _alertMailManager, 
                                     _alertContextFactory,
                                     _principalService,
                                     AnalyticsMonitor.Monitor,
                                     _auditService,
                                     _applicationTelemetryService);
        }
    }
}
