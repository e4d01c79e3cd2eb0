/*
 * Reads and writes alert data for one tenant through SQL Server stored procedures in the alert
 * schema, using Dapper for each call. Each public method opens its own connection, passes it with
 * a query delegate to SqlUtilities.OpenWithRetryAsync, and maps the rows to entry types. Lists of
 * ids, permissions or entries go in as table-valued parameters built by CopyToTable. Most methods
 * return an empty result at once when their input list or permission set is empty, so no
 * connection is opened. GetActiveAlerts runs three private queries at the same time and merges
 * their rows into one list, newest first.
 */
using Dapper;
using System;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.Alerts.Instances;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Alerts.History;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.Standard.Reflection;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Repository
{
    /// <summary>
    /// The class has no fields and shares no connection between calls. Each method disposes its own
    /// connection through a using block, so methods can run concurrently, as GetActiveAlerts does.
    /// </summary>
    public class AlertRepository : IAlertRepository
    {
        /// <summary>
        /// Has no empty-input guard, so an empty scope list still reaches the database. Each
        /// AlertScopeEnum value is cast to its underlying int before it is copied into the table
        /// parameter.
        /// </summary>
        public async Task<IEnumerable<AlertInstanceEntry>> GetAllGlobalAlertInstances(int tenantId, IEnumerable<AlertScopeEnum> globalScopes, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<AlertInstanceEntry>(new CommandDefinition(
                        "[alert].[GetGlobalAlertInstances]",
                        new
                        {
                            TenantId = tenantId,
                            GlobalScopes = globalScopes.Cast<int>().CopyToTable().AsTableValuedParameter()
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        public async Task<IEnumerable<SiteAlertInstanceEntry>> GetSiteAlertInstances(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken)
        {
            // A caller with no site permission gets an empty list without a database round trip.
            // The same guard appears in the other permission-filtered readers.
            if (!sitePermissions.HasAnyPermission)
                return new List<SiteAlertInstanceEntry>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<SiteAlertInstanceEntry>(new CommandDefinition(
                        "[alert].[GetSiteAlertInstances]",
                        new
                        {
                            TenantId = tenantId,
                            SitePermissions = sitePermissions.CopyToTable().AsTableValuedParameter()
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Calls the same procedure as GetSpecificSpObjectAlertInstances, but passes a null
        /// SpObjectId instead of a concrete id. The nullable cast gives the anonymous property an
        /// int? type, so Dapper can send a typed null.
        /// </summary>
        public async Task<IEnumerable<SpObjectAlertInstanceEntry>> GetAllSpObjectAlertInstances(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken)
        {
            if (!sitePermissions.HasAnyPermission)
                return new List<SpObjectAlertInstanceEntry>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<SpObjectAlertInstanceEntry>(new CommandDefinition(
                        "[alert].[GetSpObjectAlertInstances]",
                        new
                        {
                            TenantId = tenantId,
                            SitePermissions = sitePermissions.CopyToTable().AsTableValuedParameter(),
                            SpObjectId = (int?)null
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Differs from GetAllSpObjectAlertInstances only in passing spObjectId, which narrows the
        /// shared procedure to one object's instances.
        /// </summary>
        public async Task<IEnumerable<SpObjectAlertInstanceEntry>> GetSpecificSpObjectAlertInstances(int tenantId, PointUserSitePermissions sitePermissions, int spObjectId, CancellationToken cancellationToken)
        {
            if (!sitePermissions.HasAnyPermission)
                return new List<SpObjectAlertInstanceEntry>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<SpObjectAlertInstanceEntry>(new CommandDefinition(
                        "[alert].[GetSpObjectAlertInstances]",
                        new
                        {
                            TenantId = tenantId,
                            SitePermissions = sitePermissions.CopyToTable().AsTableValuedParameter(),
                            SpObjectId = spObjectId
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Filters by the caller's subordinates permissions rather than site permissions. Having no
        /// subordinate permission gives an empty list.
        /// </summary>
        public async Task<IEnumerable<UserAlertInstanceEntry>> GetAllUserAlertInstances(int tenantId, PointUserSubordinates subordinatesPermissions, CancellationToken cancellationToken)
        {
            if (!subordinatesPermissions.HasAnyPermission)
                return new List<UserAlertInstanceEntry>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<UserAlertInstanceEntry>(new CommandDefinition(
                        "[alert].[GetUserAlertInstances]",
                        new
                        {
                            TenantId = tenantId,
                            SubordinatesPermissions = subordinatesPermissions.CopyToTable().AsTableValuedParameter()
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Returns an empty list when IsNullOrEmpty reports no alert ids. Otherwise the raw ints
        /// are copied straight into the table parameter, with no wrapper type.
        /// </summary>
        public async Task<IEnumerable<AlertPrincipalInfo>> GetAlertMailingList(IEnumerable<int> alertIds, CancellationToken cancellationToken)
        {
            if (alertIds.IsNullOrEmpty())
                return new List<AlertPrincipalInfo>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<AlertPrincipalInfo>(new CommandDefinition(
                        "[alert].[GetAlertMailingList]",
                        new
                        {
                            AlertIds = alertIds.CopyToTable().AsTableValuedParameter()
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Each id is wrapped in a FilterIDsType before it is copied into the table, unlike
        /// GetAlertMailingList, which passes raw ints. An empty input still yields a result object
        /// around an empty list, so callers get an object in every case and never a null.
        /// </summary>
        public async Task<AlertInstanceExecutionCountResult> GetNumberOfTimesAlertInstancesExecuted(IEnumerable<int> alertIds, System.DateTime timePeriodToCheckUTC, CancellationToken cancellationToken)
        {
            if (alertIds.IsNullOrEmpty())
                return new AlertInstanceExecutionCountResult(new List<AlertInstanceExecutions>());

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // The rows from the count procedure go straight into the
                // AlertInstanceExecutionCountResult constructor. The await completes inside the
                // using block, so the connection stays open until the rows have been read.
                return new AlertInstanceExecutionCountResult (await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<AlertInstanceExecutions>(new CommandDefinition(
                        "[alert].[GetNumberOfAlertExecutionsInDatePeriod]",
                        new
                        {
                            AlertIds = alertIds.Select(x => new FilterIDsType(x)).CopyToTable().AsTableValuedParameter(),
                            TimePeriodToCheckUTC = timePeriodToCheckUTC,
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken))));
            }
        }

        /// <summary>
        /// Has no guard on alertIds, so an empty list still runs the procedure. The start and end
        /// times are passed exactly as given; this method does not convert or check them.
        /// </summary>
        public async Task<IEnumerable<AlertHistoryEntry>> GetAlertsHistory(IEnumerable<int> alertIds, System.DateTime startTimeUTC, System.DateTime endTimeUTC, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<AlertHistoryEntry>(new CommandDefinition(
                        "[alert].[GetAlertsHistory]",
                        new
                        {
                            AlertIds = alertIds.CopyToTable().AsTableValuedParameter(),
                            StartTimeUTC = startTimeUTC,
                            EndTimeUTC = endTimeUTC
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// The history id is a Guid, unlike the int alert ids. FirstOrDefault takes only the first
        /// row, and returns null when the procedure returns none.
        /// </summary>
        public async Task<AlertHistoryDetailsEntry> GetAlertHistoryDetails(System.Guid alertHistoryId, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return (await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<AlertHistoryDetailsEntry>(new CommandDefinition(
                        "[alert].[GetAlertHistoryDetails]",
                        new
                        {
                            AlertHistoryId = alertHistoryId
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)))).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the ints the procedure selects. The guard checks only the entries list. With no
        /// entries, the call returns an empty list and newMailingList is not sent, even when it
        /// holds rows.
        /// </summary>
        public async Task<IEnumerable<int>> InsertOrUpdateAlertInstances(int tenantId, UserDto user, IEnumerable<NewOrUpdatedAlertInstanceEntry> newOrUpdatedAlertInstanceEntries, List<AlertMailingListEntry> newMailingList, CancellationToken cancellationToken)
        {
            if (newOrUpdatedAlertInstanceEntries.IsNullOrEmpty())
                return new List<int>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // CurrentTime is read from DateTime.UtcNow at the moment of the call, not supplied
                // by the caller. user.Id is read here, so the call needs a user object.
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<int>(new CommandDefinition(
                        "[alert].[InsertOrUpdateAlertInstances]",
                        new
                        {
                            TenantId = tenantId,
                            UserId = user.Id,
                            CurrentTime = System.DateTime.UtcNow,
                            NewAlertInstanceEntries = newOrUpdatedAlertInstanceEntries.CopyToTable().AsTableValuedParameter(),
                            NewMailingList = newMailingList.CopyToTable().AsTableValuedParameter()
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Returns at once, without touching the database, when there are no alert ids. Ids are
        /// wrapped in FilterIDsType, the same row shape used for execution counts.
        /// </summary>
        public async Task InsertSiteAlertInstances(int siteId, IEnumerable<int> alertIds, CancellationToken cancellationToken)
        {
            if (alertIds.IsNullOrEmpty())
                return;

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // ExecuteAsync is used because the procedure's rows, if any, are not needed. The
                // method completes once the command has run.
                await SqlUtilities.OpenWithRetryAsync(connection, c => c.ExecuteAsync(new CommandDefinition(
                        "[alert].[InsertSiteAlertInstances]",
                        new
                        {
                            SiteId = siteId,
                            AlertIds = alertIds.Select(x => new FilterIDsType(x)).CopyToTable().AsTableValuedParameter(),
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Links alert ids to one object inside a site. The method follows InsertSiteAlertInstances
        /// and adds only the SpObjectId parameter.
        /// </summary>
        public async Task InsertSpObjectAlertInstances(int siteId, int spObjectId, IEnumerable<int> alertIds, CancellationToken cancellationToken)
        {
            if (alertIds.IsNullOrEmpty())
                return;

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection, c => c.ExecuteAsync(new CommandDefinition(
                        "[alert].[InsertSpObjectAlertInstances]",
                        new
                        {
                            SiteId = siteId,
                            SpObjectId = spObjectId,
                            AlertIds = alertIds.Select(x => new FilterIDsType(x)).CopyToTable().AsTableValuedParameter(),
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Links alert ids to a single user. An empty id list means no work is done.
        /// </summary>
        public async Task InsertUserAlertInstances(int userId, IEnumerable<int> alertIds, CancellationToken cancellationToken)
        {
            if (alertIds.IsNullOrEmpty())
                return;

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection, c => c.ExecuteAsync(new CommandDefinition(
                        "[alert].[InsertUserAlertInstances]",
                        new
                        {
                            UserId = userId,
                            AlertIds = alertIds.Select(x => new FilterIDsType(x)).CopyToTable().AsTableValuedParameter(),
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Each executed alert becomes a row of one table parameter, so a whole batch is inserted
        /// in a single procedure call. The procedure's result rows come back as
        /// NewAlertHistoryResultEntry values.
        /// </summary>
        public async Task<IEnumerable<NewAlertHistoryResultEntry>> InsertExecutedAlerts(IEnumerable<NewAlertHistoryEntry> executedAlerts, CancellationToken cancellationToken)
        {
            if (executedAlerts.IsNullOrEmpty())
                return new List<NewAlertHistoryResultEntry>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<NewAlertHistoryResultEntry>(new CommandDefinition(
                        "[alert].[InsertAlertInstanceHistoryEntries]",
                        new
                        {
                            AlertHistory = executedAlerts.CopyToTable().AsTableValuedParameter(),
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Gathers three kinds of active alerts into one list. Each query skips itself when the
        /// caller lacks its permission, so a category the caller cannot see adds no rows.
        /// </summary>
        public async Task<IEnumerable<ActiveAlertEntry>> GetActiveAlerts(int tenantId, PointUserSitePermissions sitePermissions, PointUserSubordinates subordinatesPermissions, CancellationToken cancellationToken)
        {
            var result = new List<ActiveAlertEntry>();

            // All three tasks are started before any await, so the three queries run at the same
            // time on separate connections rather than one after another.
            Task<System.Collections.Generic.IEnumerable<ActiveAlertEntry>> siteAndSpObjectAlertsTask = this.getActiveSiteAndSpObjectAlerts(tenantId, sitePermissions, cancellationToken);
            Task<System.Collections.Generic.IEnumerable<ActiveAlertEntry>> userAlertsTask = this.getActiveUserAlerts(tenantId, subordinatesPermissions, cancellationToken);
            Task<System.Collections.Generic.IEnumerable<ActiveAlertEntry>> globalAlertsTask = this.getActiveGlobalAlerts(tenantId, sitePermissions, cancellationToken);

            // WhenAll waits for all three. If any query faults, the exception surfaces here and no
            // partial result is returned.
            await Task.WhenAll(new[] { siteAndSpObjectAlertsTask, userAlertsTask, globalAlertsTask });
            // Reading Result here does not block, because every task has already completed. Rows
            // are appended in a fixed order: site and object alerts, then user alerts, then global
            // alerts.
            result.AddRange(siteAndSpObjectAlertsTask.Result);
            result.AddRange(userAlertsTask.Result);
            result.AddRange(globalAlertsTask.Result);
            // The sort puts the newest triggered alert first; for example, alerts triggered at
            // 09:00, 11:00 and 10:00 come out as 11:00, 10:00, 09:00. LINQ ordering is stable, so
            // alerts with equal times keep the append order above. The sort is deferred and runs
            // when the caller enumerates the result.
            return result.OrderByDescending(x => x.TriggeredOnUTC);
        }

        /// <summary>
        /// Queries when either condition holds. A caller with global write access but no site
        /// permission still reaches the procedure, while a caller with neither gets an empty list.
        /// </summary>
        private async Task<IEnumerable<ActiveAlertEntry>> getActiveSiteAndSpObjectAlerts(int tenantId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken)
        {
            if (!sitePermissions.HasGlobalWriteAccess && !sitePermissions.HasAnyPermission)
                return new List<ActiveAlertEntry>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<ActiveAlertEntry>(new CommandDefinition(
                        "[alert].[GetActiveSiteAndSpObjectAlerts]",
                        new
                        {
                            TenantId = tenantId,
                            SitePermissions = sitePermissions.CopyToTable()
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Needs at least one subordinate permission. Otherwise no user alerts are fetched.
        /// </summary>
        private async Task<IEnumerable<ActiveAlertEntry>> getActiveUserAlerts(int tenantId, PointUserSubordinates subordinatesPermissions, CancellationToken cancellationToken)
        {
            if (!subordinatesPermissions.HasAnyPermission)
                return new List<ActiveAlertEntry>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<ActiveAlertEntry>(new CommandDefinition(
                        "[alert].[GetActiveUserAlerts]",
                        new
                        {
                            TenantId = tenantId,
                            SubordinatesPermissions = subordinatesPermissions.CopyToTable()
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Accepts the base permissions type. GetActiveAlerts passes the site permissions object
        /// here, so global alerts depend only on that object's global write flag. The procedure
        /// receives just the tenant id, with no permission table.
        /// </summary>
        private async Task<IEnumerable<ActiveAlertEntry>> getActiveGlobalAlerts(int tenantId, PointUserPermissionsBase permissions, CancellationToken cancellationToken)
        {
            if (!permissions.HasGlobalWriteAccess)
                return new List<ActiveAlertEntry>();

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<ActiveAlertEntry>(new CommandDefinition(
                        "[alert].[GetActiveGlobalAlerts]",
                        new
                        {
                            TenantId = tenantId
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Does nothing when there are no history ids. The same comment text and resolution time
        /// apply to every id in the batch.
        /// </summary>
        public async Task ResolveAlerts(int userId, IEnumerable<System.Guid> alertHistoryIds, string comment, System.DateTime resolvedOnUTC, CancellationToken cancellationToken)
        {
            if (alertHistoryIds.IsNullOrEmpty())
                return;

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection, c => c.ExecuteAsync(new CommandDefinition(
                        "[alert].[ResolveAlertInstanceHistoryEntries]",
                        new
                        {
                            UserId = userId,
                            ResolvedOnUTC = resolvedOnUTC,
                            Comment = comment,
                            AlertHistoryIds = alertHistoryIds.Select(g => new { Id = g })
                                                             .CopyToTable()
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }

        /// <summary>
        /// Calls the shared enable-or-disable procedure with Enable fixed to false, so this method
        /// can only disable. disabledOnUTC is stored as the modification time.
        /// </summary>
        public async Task DisableAlerts(int userId, IEnumerable<int> alertIds, System.DateTime disabledOnUTC, CancellationToken cancellationToken)
        {
            if (alertIds.IsNullOrEmpty())
                return;

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // Alert ids are passed as raw ints, not wrapped in FilterIDsType, matching
                // GetAlertMailingList rather than the insert methods.
                await SqlUtilities.OpenWithRetryAsync(connection, c => c.ExecuteAsync(new CommandDefinition(
                        "[alert].[EnableOrDisableAlerts]",
                        new
                        {
                            UserId = userId,
                            ModifiedOnUTC = disabledOnUTC,
                            Enable = false,
                            AlertIds = alertIds.CopyToTable().AsTableValuedParameter()
                        },
                        commandType: CommandType.StoredProcedure,
                        cancellationToken: cancellationToken)));
            }
        }
    }
}
