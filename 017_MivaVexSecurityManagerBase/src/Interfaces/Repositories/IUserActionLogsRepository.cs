/*
 * Stores and reads logs of user-started actions. The create call returns the new log id, and later
 * calls use that id to add detail entries, change the log's state and read the log back. userId is
 * nullable, so a log can exist without a user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Actions;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    public interface IUserActionLogsRepository
    {
        Task<int> CreateUserActionLog(int tenantId, int? userId, DateTime executionStartTime, ProgressJobTypeEnum actionType);

        Task AddUserActionDetails(IEnumerable<UserActionDetailEntry> detailEntries);
        /// <summary>
        /// initialDetails and detailEntries are optional, so a state change can be written on its
        /// own or together with details.
        /// </summary>
        Task UpdateUserActionLog(int actionId, ProgressActionStateEnum newState, string initialDetails = null, IEnumerable<UserActionDetailEntry> detailEntries = null);

        Task<IEnumerable<UserActionLogDto>> GetCompletedUserActionLogs(int tenantId,
            PointUserSubordinates userSubordinates);
        Task<IEnumerable<UserActionLogDto>> GetUserActionLogs(UserDto user);
        Task<IEnumerable<UserActionDetail>> GetActionLogDetails(int actionLogId);
        Task<IEnumerable<UserActionDetail>> GetActionLogDetails(IEnumerable<int> actionLogIds);
        Task<UserActionLogDto> GetActionLog(int actionLogId);
    }
}
