/*
 * Asynchronous data access for alerts. It reads alert instances at global, site, object and user
 * scope, mailing lists, execution counts and history, and writes instances, scope links,
 * executions, resolutions and disablements. Site, object and user reads take a permission object
 * (PointUserSitePermissions or PointUserSubordinates) beside the tenant id. Every member returns a
 * Task, and all take a CancellationToken, optional only on GetAlertMailingList.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.Alerts;
    using MivaVex.SecurityManager.Base.Alerts.History;
    using MivaVex.SecurityManager.Base.Alerts.Instances;
    using MivaVex.SecurityManager.Base.DTO.Users;
    using MivaVex.SecurityManager.Base.Enums.Alerts;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts;
    using MivaVex.SecurityManager.Base.RoleBasedSecurity;
    using MivaVex.SecurityManager.Base.TableTypes;

    public interface IAlertRepository
    {
        /// <summary>
        /// Global scopes are chosen through AlertScopeEnum values; unlike the site, object and user
        /// reads, no permission object is passed.
        /// </summary>
        Task<IEnumerable<AlertInstanceEntry>> GetAllGlobalAlertInstances(int tenantId, IEnumerable<AlertScopeEnum> globalScopes, CancellationToken cancellationToken);

        Task<IEnumerable<SiteAlertInstanceEntry>> GetSiteAlertInstances(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken);

        Task<IEnumerable<SpObjectAlertInstanceEntry>> GetAllSpObjectAlertInstances(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken);

        /// <summary>
        /// Same inputs as GetAllSpObjectAlertInstances plus a single spObjectId.
        /// </summary>
        Task<IEnumerable<SpObjectAlertInstanceEntry>> GetSpecificSpObjectAlertInstances(int tenantId, PointUserSitePermissions sitePermissions, int spObjectId, CancellationToken cancellationToken);

        Task<IEnumerable<UserAlertInstanceEntry>> GetAllUserAlertInstances(int tenantId, PointUserSubordinates subordinatesPermissions, CancellationToken cancellationToken);

        Task<IEnumerable<AlertPrincipalInfo>> GetAlertMailingList(IEnumerable<int> alertIds, CancellationToken cancellationToken = default);

        /// <summary>
        /// The cutoff is a UTC DateTime, and the result is one aggregate object for all passed ids,
        /// not one entry per id.
        /// </summary>
        Task<AlertInstanceExecutionCountResult> GetNumberOfTimesAlertInstancesExecuted(IEnumerable<int> alertIds, DateTime timePeriodToCheckUTC, CancellationToken cancellationToken);

        Task<IEnumerable<AlertHistoryEntry>> GetAlertsHistory(IEnumerable<int> alertIds, DateTime startTimeUTC, DateTime endTimeUTC, CancellationToken cancellationToken);

        /// <summary>
        /// History entries are keyed by Guid, while alert instances use int ids.
        /// </summary>
        Task<AlertHistoryDetailsEntry> GetAlertHistoryDetails(Guid alertHistoryId, CancellationToken cancellationToken);

        /// <summary>
        /// The only read here that takes both site and subordinate permissions.
        /// </summary>
        Task<IEnumerable<ActiveAlertEntry>> GetActiveAlerts(int tenantId, PointUserSitePermissions sitePermissions, PointUserSubordinates subordinatesPermissions, CancellationToken cancellationToken);

        /// <summary>
        /// Returns int ids from the batch save; the new mailing list is a concrete List passed with
        /// the acting user.
        /// </summary>
        Task<IEnumerable<int>> InsertOrUpdateAlertInstances(int tenantId, UserDto user, IEnumerable<NewOrUpdatedAlertInstanceEntry> newOrUpdatedAlertInstanceEntries, List<AlertMailingListEntry> newMailingList, CancellationToken cancellationToken);

        Task InsertSiteAlertInstances(int siteId, IEnumerable<int> alertIds, CancellationToken cancellationToken);

        Task InsertSpObjectAlertInstances(int siteId, int spObjectId, IEnumerable<int> alertIds, CancellationToken cancellationToken);

        Task InsertUserAlertInstances(int userId, IEnumerable<int> alertIds, CancellationToken cancellationToken);

        Task<IEnumerable<NewAlertHistoryResultEntry>> InsertExecutedAlerts(IEnumerable<NewAlertHistoryEntry> executedAlerts, CancellationToken cancellationToken);

        /// <summary>
        /// Resolution targets Guid history ids rather than int alert ids; the timestamp is UTC.
        /// </summary>
        Task ResolveAlerts(int userId, IEnumerable<Guid> alertHistoryIds, string comment, DateTime resolvedOnUTC, CancellationToken cancellationToken);

        /// <summary>
        /// Disabling takes int alert ids, the acting user id and a UTC timestamp.
        /// </summary>
        Task DisableAlerts(int userId, IEnumerable<int> alertIds, DateTime disabledOnUTC, CancellationToken cancellationToken);
    }
}
