/*
 * Reads and writes user action logs and their detail entries in SQL. Most calls are stored
 * procedures run with Dapper on a connection opened with retries; the rest use the Entity
 * Framework context, with results mapped to DTOs by AutoMapper. CreateUserActionLog returns the id
 * that the other methods take as actionId or actionLogId. Detail entries and id lists travel as
 * table-valued parameters built by CopyToTable. Each method opens and disposes its own connection
 * or context.
 */
using AutoMapper;
using Dapper;
using MivaVex.SecurityManager.Base.DTO.Actions;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Reflection;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Repository
{
    public class UserActionLogsRepository : IUserActionLogsRepository
    {
        private readonly IMapper mapper;
        public UserActionLogsRepository(IMapper _mapper)
        {
            mapper = _mapper;
        }
        public async Task<int> CreateUserActionLog(int tenantId, int? userId, System.DateTime executionStartTime, ProgressJobTypeEnum actionType)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection);

                // FirstOrDefault turns an empty result into 0, which is then handled the same as a
                // returned 0.
                var res =
                    (await connection.QueryAsync<int>("[rbs].[InsertNewUserAction]", new { tenantId = tenantId, userId, actionType, executionStartTime }, commandType: CommandType.StoredProcedure)).FirstOrDefault();

                // A zero id means no action row was reported, so the call fails with
                // ArgumentException instead of returning an unusable id.
                if (res == 0)
                {
                    throw new System.ArgumentException("Failed to create action id");
                }

                return res;
            }
        }

        public async Task AddUserActionDetails(IEnumerable<UserActionDetailEntry> detailEntries)
        {
            // The table-valued parameter is built before the connection opens, so a failure while
            // enumerating the entries never opens a connection.
            var detailEntriesParameter = detailEntries.CopyToTable().AsTableValuedParameter();
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection);

                await connection.ExecuteAsync("[rbs].[InsertUserActionDetails]", new
                {
                    actionDetailEntries = detailEntriesParameter
                }, commandType: CommandType.StoredProcedure);
            }
        }

        public async Task UpdateUserActionLog(int actionId, ProgressActionStateEnum newState, string initialDetails = null, IEnumerable<UserActionDetailEntry> detailEntries = null)
        {
            // A null list becomes an empty table, so the procedure always receives its detail
            // parameter.
            var details = detailEntries ?? new List<UserActionDetailEntry>();
            // Any state other than Executing counts as finished and stamps the current UTC time;
            // Executing sends null as the end time.
            var executionEndTime = newState != ProgressActionStateEnum.Executing ? System.DateTime.UtcNow : default(System.DateTime?);
            var detailEntriesParameter = details.CopyToTable().AsTableValuedParameter();
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.OpenWithRetryAsync(connection);

                await connection.ExecuteAsync("[rbs].[UpdateUserAction]", new
                {
                    actionid = actionId,
                    newState,
                    initialDetails,
                    detailentries = detailEntriesParameter,
                    executionEndTime
                }, commandType: CommandType.StoredProcedure);
            }
        }

        public async Task<IEnumerable<UserActionLogDto>> GetCompletedUserActionLogs(int tenantId, PointUserSubordinates userSubordinates)
        {
            // Without any permission, the method returns an empty list and never touches the
            // database.
            if (!userSubordinates.HasAnyPermission)
            {
                return new List<UserActionLogDto>();
            }
            // Users without global read access pass only the principal ids they hold permissions
            // on.
            var principalIds = userSubordinates.HasGlobalReadAccess
              ? new HashSet<int>() // pass a parameter to the SQL query indicating global access is present
              : userSubordinates.DatabaseIdsWithPermissions;

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, async (c) =>
                {
                    return await c.QueryAsync<UserActionLogDto>(
                        "[rbs].[GetCompletedUserActionLogs]",
                        new { tenantId, principalIds = principalIds.CopyToTable() },
                        commandType: CommandType.StoredProcedure);
                });
            }
        }

        /// <summary>
        /// Returns every log of the user within the user's tenant, whatever its state. The
        /// principal and permissions review action are loaded eagerly before the context is
        /// disposed.
        /// </summary>
        public async Task<IEnumerable<UserActionLogDto>> GetUserActionLogs(UserDto user)
        {
            using (var context = new SSMEntities())
            {
                var actionLogs = await context.UserActionLogs
                    .Include(ual => ual.Principal)
                    .Include(ual => ual.PermissionsReviewAction)
                    .Where(ual => ual.TenantId == user.TenantId)
                    .Where(ual => ual.PrincipalId == user.Id)
                    .ToListAsync();

                return mapper.Map<IEnumerable<UserActionLogDto>>(actionLogs);
            }
        }

        public async Task<UserActionLogDto> GetActionLog(int actionLogId)
        {
            using (var context = new SSMEntities())
            {
                // When no log has the id, FirstOrDefaultAsync yields null, and that null is passed
                // to the mapper.
                var actionLog = await context.UserActionLogs
                    .Include(ual => ual.PermissionsReviewAction)
                    .FirstOrDefaultAsync(ual => ual.Id == actionLogId);

                return mapper.Map<UserActionLogDto>(actionLog);
            }
        }

        /// <summary>
        /// This single-id overload reads through Entity Framework; the overload below takes many
        /// ids in one stored procedure call.
        /// </summary>
        public async Task<IEnumerable<UserActionDetail>> GetActionLogDetails(int actionLogId)
        {
            using (var context = new SSMEntities())
            {
                var actionDetails = await context.UserActionLogDetails
                    .Where(ual => ual.UserActionLogId == actionLogId)
                    .ToListAsync();

                return mapper.Map<IEnumerable<UserActionDetail>>(actionDetails);
            }
        }

        /// <summary>
        /// An empty id list still runs the procedure, with an empty table parameter.
        /// </summary>
        public async Task<IEnumerable<UserActionDetail>> GetActionLogDetails(IEnumerable<int> actionLogIds)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, async (c) =>
                {
                    return await c.QueryAsync<UserActionDetail>(
                        "[rbs].[GetUserActionLogDetails]",
                        new { actionLogIds = actionLogIds.CopyToTable() },
                        commandType: CommandType.StoredProcedure);
                });
            }
        }
    }
}
