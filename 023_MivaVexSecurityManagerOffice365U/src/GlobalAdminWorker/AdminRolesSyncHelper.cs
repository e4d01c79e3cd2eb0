/*
 * Syncs one tenant's global admin and SharePoint admin role holders from Microsoft Graph into the
 * database. For each role the tenant has, it keeps only members that are users and that the system
 * principals service does not ignore. It then writes, in order, the found roles, the admin users
 * and the user-role pairs. After that it runs two procedures: one ensures point admins for the
 * tenant, and one recomputes flat role assignments. Timings and insert/update counts collect in
 * one operation data object, which is sent as a single telemetry event at the end. The private
 * steps rely on the stopwatch that CalculateAdminsRoles starts.
 */
using Microsoft.Graph;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Office365UsersWorker.Model;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker
{
    /// <summary>
    /// Each instance is bound to one tenant, and its Graph loader is built from the given
    /// authentication context.
    /// </summary>
    class AdminRolesSyncHelper
    {
        private readonly int _tenantId;
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        private readonly IApplicationTelemetryService _applicationTelemetryService;
        private readonly ITenantGraphLoader _tenantGraphLoader;
        /// <summary>
        /// Created once per helper, so NumberOfNewGlobalAdmins and NumberOfUpdatedGlobalAdmins keep
        /// adding up if CalculateAdminsRoles runs twice on the same instance.
        /// </summary>
        private readonly AdminRolesSyncOperationData _operationData;
        /// <summary>
        /// A new stopwatch is started by each CalculateAdminsRoles run. insertUsers reads it to
        /// split the elapsed time into a fetch phase and a database phase.
        /// </summary>
        private Stopwatch _sw;

        public AdminRolesSyncHelper(
            int tenantId,
            ISystemPrincipalsService systemPrincipalsService,
            IPointAuthenticationContext authenticationContext,
            IApplicationTelemetryService applicationTelemetryService)
        {
            _tenantId = tenantId;
            _systemPrincipalsService = systemPrincipalsService;
            _applicationTelemetryService = applicationTelemetryService;
            _tenantGraphLoader = GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(authenticationContext);
            _operationData = new AdminRolesSyncOperationData { TenantId = _tenantId };
        }

        public async Task CalculateAdminsRoles()
        {
            // Recorded as local clock time, unlike the UTC values that SqlHelper writes.
            _operationData.StartTime = DateTime.Now;
            _sw = new Stopwatch();
            _sw.Start();

            var userRoles = new List<UserRole>();
            var msGlobalAdmins = new List<MsGraphUser>();

            // When the tenant has no global admin role, that role, its users and its pairs are all
            // left out of the database writes.
            var globalAdminRole = await _tenantGraphLoader.GetGlobalAdminRole();
            var directoryRoleList = new List<DirectoryRole>();

            if (globalAdminRole != null)
            {
                (await _tenantGraphLoader.GetAllUsersWithRole(globalAdminRole))
                    .Where(x =>
                    {
                        // Role members can be directory objects other than users. Anything that
                        // SPOUtils does not report as a user is dropped before the cast below.
                        if (!SPOUtils.IsDirectoryObjectType(x, MsGraphGroupMemberTypeEnum.User))
                            return false;

                        var user = x as User;
                        // Matching is by user principal name, so any account the service lists is
                        // left out of every later write.
                        return !_systemPrincipalsService.ShouldIgnorePrincipal(user.UserPrincipalName);
                    })
                    .ForEach(ga => msGlobalAdmins.Add(new MsGraphUser(ga as User)));

                // Each kept admin yields one user-role pair carrying the role's Id. A user who
                // holds both roles gets two pairs.
                msGlobalAdmins
                    .ForEach(ad => userRoles.Add(new UserRole { UserId = ad.Id, RoleId = globalAdminRole.Id }));

                // Only roles that were actually found are added, so the directory role insert
                // never sees a missing role.
                directoryRoleList.Add(globalAdminRole);
            }

            var msSharePointAdmins = new List<MsGraphUser>();

            // Handled exactly like the global admin role. Its members feed the same userRoles list
            // and a separate user list.
            var sharePointAdminRole = await _tenantGraphLoader.GetSharePointAdminRole();

            if (sharePointAdminRole != null)
            {
                (await _tenantGraphLoader.GetAllUsersWithRole(sharePointAdminRole))
                    .Where(x =>
                    {
                        if (!SPOUtils.IsDirectoryObjectType(x, MsGraphGroupMemberTypeEnum.User))
                            return false;

                        var user = x as User;
                        return !_systemPrincipalsService.ShouldIgnorePrincipal(user.UserPrincipalName);
                    })
                    .ForEach(ga => msSharePointAdmins.Add(new MsGraphUser(ga as User)));

                msSharePointAdmins
                    .ForEach(ad => userRoles.Add(new UserRole { UserId = ad.Id, RoleId = sharePointAdminRole.Id }));

                directoryRoleList.Add(sharePointAdminRole);
            }

            //Insert DirectoryRoles
            insertOrUpdateAdminRoles(directoryRoleList);

            //Insert Users
            insertUsers(msGlobalAdmins.Union(msSharePointAdmins).ToList());

            //Insert PrincipalRoles
            insertOrUpdatePrincipalRole(userRoles);

            //Add Tenants PointOwnership
            setFirstPointAdminsForTenant();

            //Insert PointPrincipalFlatRole
            calculateFlatPointRoleAssignments();

            // The total covers the Graph reads and all five database steps, so it is larger than
            // fetch time plus database sync time.
            _sw.Stop();
            _operationData.DurationInSeconds = _sw.Elapsed.TotalSeconds;
            _applicationTelemetryService.TrackEvent(_operationData.ToTelemetryEvent());
        }

        private void setFirstPointAdminsForTenant()
        {
            // Scoped to this tenant and run after the users and pairs are written.
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[rbs].[EnsurePointAdmins]", manager =>
            {
                var cmd = manager.Create();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TenantID", SqlDbType.Int).Value = _tenantId;
                cmd.ExecuteNonQuery();
            });
        }

        private void calculateFlatPointRoleAssignments()
        {
            // Passes no tenant parameter, so the procedure receives no tenant scope from this
            // call.
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[rbs].[CalculateFlatPointRoleAssignments]", manager =>
            {
                var cmd = manager.Create();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.ExecuteNonQuery();
            });
        }

        private void insertOrUpdatePrincipalRole(List<UserRole> userRoles)
        {
            // With no admins found, no pairs are sent and the procedure call is skipped.
            if (!userRoles.Any()) return;

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[UpdatePrincipalRoles]", manager =>
            {
                var cmd = manager.Create();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TenantID", SqlDbType.Int).Value = _tenantId;
                // The pair list becomes a table-valued parameter through CopyToTable.
                cmd.Parameters.Add("@PrincipalRoles", SqlDbType.Structured).Value = userRoles.CopyToTable();
                cmd.Parameters.Add("@UpdatingOnlySingleRole", SqlDbType.Bit).Value = true;
                cmd.ExecuteNonQuery();
            });
        }

        private void insertOrUpdateAdminRoles(List<DirectoryRole> adminRoles)
        {
            // When neither role was found, nothing is written.
            if (!adminRoles.Any()) return;

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[InsertOrUpdateDirectoryRoles]", manager =>
            {
                var cmd = manager.Create();
                cmd.CommandType = CommandType.StoredProcedure;

                var records = new List<object>();

                foreach (var role in adminRoles)
                {
                    // Null entries are skipped.
                    if (role == null)
                        continue;

                    // Guid.Parse throws on a role Id that is not a GUID, which aborts the whole
                    // command.
                    records.Add(new
                    {
                        RoleID = Guid.Parse(role.Id),
                        DisplayName = role.DisplayName,
                        Description = role.Description,
                        TenantID = _tenantId,
                        MsRoleTemplateId = role.RoleTemplateId,
                        ClaimsUserName = O365Utils.GetNameWithClaimsForPrincipal(role.Id, PrincipalTypeEnum.GlobalAdmin)
                    });
                }
                cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = _tenantId;
                cmd.Parameters.Add("@DirectoryRoles", SqlDbType.Structured).Value = records.CopyToTable();
                cmd.ExecuteNonQuery();
            });
        }

        private void insertUsers(List<MsGraphUser> admins)
        {
            if (!admins.Any()) return;

            // The elapsed time at this point counts as fetch time. It includes the Graph reads and
            // the directory role write that ran just before.
            _operationData.FetchDurationInSeconds = _sw.Elapsed.TotalSeconds;

            // 1000 is passed as the batch size, and the lambda runs once for each batch.
            DatabaseManager.BatchInsert(1000, admins, "[dbo].[InsertOrUpdateTenantUsers]", (sqlCmdManager, batch) =>
            {
                var cmd = sqlCmdManager.Create();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = _tenantId;
                // Distinct removes duplicates within each batch only, not across batches.
                cmd.Parameters.Add("@TableVariable", SqlDbType.Structured).Value = batch.Distinct().CopyToTable();

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each result row is an action name and a row count. Actions other than
                        // INSERT and UPDATE are read but not counted.
                        var action = reader.GetString(0);
                        var count = reader.GetInt32(1);

                        switch (action)
                        {
                            case "INSERT":
                                _operationData.NumberOfNewGlobalAdmins += count;
                                break;
                            case "UPDATE":
                                _operationData.NumberOfUpdatedGlobalAdmins += count;
                                break;
                        }
                    }
                    DatabaseManager.CheckSqlReaderForRemainingErrors(reader);
                }
            });

            // For example, if fetch time was 4.0 s and the stopwatch reads 9.5 s here, database
            // sync time is 5.5 s. The role pair and point procedures that follow are not included.
            _operationData.DbSyncDurationInSeconds = _sw.Elapsed.TotalSeconds - _operationData.FetchDurationInSeconds;
        }
    }
}
