/*
 * Contract for alert instances in four scopes: global, site, Sp object and user. It reads them
 * filtered by the caller's permissions and inserts or updates them per scope. It also records
 * executions, reads active notifications, and resolves or disables alerts for a user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.TableTypes;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IAlertService
    {
        /// <summary>
        /// The two overloads differ only in whether an IPointSecurityContext is supplied.
        /// </summary>
        Task<IEnumerable<AlertInstanceDTO>> GetAllAlertInstances(int tenantId);
        Task<IEnumerable<AlertInstanceDTO>> GetAllAlertInstances(int tenantId, IPointSecurityContext pointSecurityContext);
        /// <summary>
        /// globalScope is optional and defaults to null, in which case no scope value is passed.
        /// </summary>
        Task<IEnumerable<AlertInstanceDTO>> GetAllGlobalAlertInstances(int tenantId,
            PointUserPermissionsBase pointBasePermission,
            SecurityManager.Base.Enums.Alerts.AlertScopeEnum? globalScope = null);
        Task<IEnumerable<SiteAlertInstanceDTO>> GetAllSiteAlertInstances(int tenantId,
            PointUserSitePermissions targetSites);
        Task<IEnumerable<SpObjectAlertInstanceDTO>> GetAllSpObjectAlertInstances(int tenantId,
            PointUserSitePermissions targetSites);
        /// <summary>
        /// Narrows the Sp object query to one spObjectId within the sites in targetSites.
        /// </summary>
        Task<IEnumerable<SpObjectAlertInstanceDTO>> GetSpecificSpObjectAlertInstances(int tenantId,
            PointUserSitePermissions targetSites, int spObjectId);
        Task<IEnumerable<UserAlertInstanceDTO>> GetAllUserAlertInstances(int tenantId,
            PointUserSubordinates subordinatesPermissions);
        /// <summary>
        /// Each insert-or-update method takes the ids that fix its scope (site, Sp object or user)
        /// together with a list of ManageAlertInstanceDTO changes.
        /// </summary>
        Task InsertOrUpdateGlobalAlertInstances(int tenantId, IPointSecurityContext pointSecurityContext, List<ManageAlertInstanceDTO> alertInstances);
        Task InsertOrUpdateSiteAlertInstances(int tenantId, int siteId, IPointSecurityContext pointSecurityContext, List<ManageAlertInstanceDTO> alertInstances);
        Task InsertOrUpdateSpObjectAlertInstances(int tenantId, int siteId, int spObjectId, IPointSecurityContext pointSecurityContext, List<ManageAlertInstanceDTO> alertInstances);
        Task InsertOrUpdateUserAlertInstances(int tenantId, int userId, IPointSecurityContext pointSecurityContext, List<ManageAlertInstanceDTO> alertInstances);
        /// <summary>
        /// Counts executions of the given alert ids against a UTC point in time.
        /// </summary>
        Task<AlertInstanceExecutionCountResult> GetNumberOfTimesAlertInstancesExecuted(IEnumerable<int> alertIds,
            DateTime timePeriodToCheckUTC);
        /// <summary>
        /// Returns a result entry sequence for the history entries passed in.
        /// </summary>
        Task<IEnumerable<NewAlertHistoryResultEntry>> InsertExecutedAlerts(IEnumerable<NewAlertHistoryEntry> executedAlerts);
        Task<IEnumerable<AlertNotificationDTO>> GetActiveAlertNotifications(int tenantId, IPointSecurityContext pointSecurityContext);
        /// <summary>
        /// Resolving and disabling both act on behalf of a UserDto rather than a security context.
        /// </summary>
        Task ResolveAlerts(SecurityManager.Base.DTO.Users.UserDto user, ResolveAlertDTO alertsToResolve);
        Task DisableAlerts(SecurityManager.Base.DTO.Users.UserDto user, IEnumerable<int> alertIds);
    }
}
