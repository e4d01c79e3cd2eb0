/*
 * Builds progress notifiers for user-initiated jobs. Each notifier is a CompositeNotifier that
 * combines writing to the user action log and the policy enforcement repository with live progress
 * sent to the user. Unless a caller supplies an action id, one is created first, usually by
 * inserting a user action log row and resolving its context. The job type then decides which
 * notifiers are attached: database only, user progress only, or both. Policy violation notifiers
 * always log to both the user action and the policy enforcement stores.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Application.SignalR.Notifiers;
using MivaVex.SecurityManager.Base.Attributes;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.UserAction;

namespace MivaVex.SecurityManager.Application.Services
{
    public class UserActionsProgressNotifierService : IUserActionsProgressNotifierService
    {
        private readonly IUserActionLogsRepository _userActionLogsRepository;
        private readonly IUserActionContextResolverService _userActionContextResolverService;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;

        public UserActionsProgressNotifierService(IUserActionLogsRepository userActionLogsRepository, IUserActionContextResolverService userActionContextResolverService, IPolicyEnforcementRepository policyEnforcementRepository)
        {
            _userActionLogsRepository = userActionLogsRepository;
            _userActionContextResolverService = userActionContextResolverService;
            _policyEnforcementRepository = policyEnforcementRepository;
        }

        /// <summary>
        /// Starts a new action, so an action id is created before the notifier is built.
        /// </summary>
        public IProgressNotifier CreateProgressNotifier(ProgressNotifierInitialState initialState)
        {
            return createProgressNotifier(null, initialState);
        }

        /// <summary>
        /// Reuses an action id that already exists, so no new log row is created and no context is
        /// resolved.
        /// </summary>
        public IProgressNotifier CreateProgressNotifier(int existingActionId, ProgressNotifierInitialState initialState)
        {
            return createProgressNotifier(existingActionId, initialState);
        }

        /// <summary>
        /// Always creates a new action id, even for a job type that createProgressNotifier would
        /// route elsewhere. It attaches database notifiers only, with no live user progress.
        /// user?.Id lets a missing user reach the policy notifier as null.
        /// </summary>
        public IProgressNotifier CreatePolicyViolationProgressNotifier(PolicyViolationProgressNotifierInitialState initialState)
        {
            DateTime startTime = DateTime.UtcNow;
            var user = initialState.PointSecurityContext.GetUser(initialState.TenantId);

            var actionId = createActionId(initialState, user, startTime);

            var compositeNotifier = new CompositeNotifier();
            compositeNotifier.AttachNotifier(new UserActionDatabaseProgressNotifier(actionId, initialState, _userActionLogsRepository));
            compositeNotifier.AttachNotifier(new PolicyActionDatabaseProgressNotifier(actionId, user?.Id, initialState, _policyEnforcementRepository));
            return compositeNotifier;
        }
        
        /// <summary>
        /// Builds a fresh notifier and finishes it immediately. For most types this creates a new
        /// action id, and therefore a log row, only to record the final state, which defaults to
        /// Success.
        /// </summary>
        public void NotifyJobFinished(int tenantId, ProgressJobTypeEnum type, string originUrl, IPointSecurityContext securityContext, ProgressActionStateEnum state = ProgressActionStateEnum.Success)
        {
            var notifier = createProgressNotifier(null, new ProgressNotifierInitialState(tenantId, type, originUrl, securityContext));
            notifier.OnJobFinished(null, state);
        }
        
        /// <summary>
        /// Builds the notifier from the job type. ScheduledAction logs to the database only.
        /// DatabaseDiagram and the export types send progress only. Every other type does both.
        /// </summary>
        private IProgressNotifier createProgressNotifier(int? actionId, ProgressNotifierInitialState initialState)
        {
            DateTime startTime = DateTime.UtcNow;
            var user = initialState.PointSecurityContext.GetUser(initialState.TenantId);
            // GetValueOrDefault is reached only when actionId is non-null, so it yields the
            // caller's id. A null actionId creates a new id first, which writes the log row before
            // the switch runs.
            var id = actionId != null ? actionId.GetValueOrDefault() : createActionId(initialState, user, startTime);

            switch (initialState.Type)
            {
                case ProgressJobTypeEnum.ScheduledAction:
                    return createDatabaseOnlyNotifier(id, initialState, user, startTime);
                case ProgressJobTypeEnum.DatabaseDiagram:
                case ProgressJobTypeEnum.RoleHierarchyExport:
                case ProgressJobTypeEnum.PermissionsExport:
                case ProgressJobTypeEnum.PermissionsReportExport:
                case ProgressJobTypeEnum.SensitiveFilePermissionsReportExport:
                case ProgressJobTypeEnum.SensitivePermissionReportExport:
                case ProgressJobTypeEnum.RoleBasedAccessExport:
                case ProgressJobTypeEnum.PermissionUniqueCountReportExport:
                    //return only progress
                    return createNotificationOnlyNotifier(id, initialState, user, startTime);
            }

            //default case
            return createDefaultNotifier(id, initialState, user, startTime);
        }

        /// <summary>
        /// Needs a non-null user, because user.Guid is read directly for the progress notifier.
        /// </summary>
        private CompositeNotifier createDefaultNotifier(int actionId, ProgressNotifierInitialState initialState, Base.DTO.Users.UserDto user, DateTime startTime)
        {
            var compositeNotifier = new CompositeNotifier();
            compositeNotifier.AttachNotifier(new UserActionDatabaseProgressNotifier(actionId, initialState, _userActionLogsRepository));
            compositeNotifier.AttachNotifier(new UserProgressNotifier(actionId, user.Guid, startTime, initialState));
            return compositeNotifier;
        }
        
        /// <summary>
        /// Sends progress to the user only. For export types the action id still comes from a log
        /// row created in createActionId.
        /// </summary>
        private CompositeNotifier createNotificationOnlyNotifier(int actionId, ProgressNotifierInitialState initialState, Base.DTO.Users.UserDto user, DateTime startTime)
        {
            var compositeNotifier = new CompositeNotifier();
            compositeNotifier.AttachNotifier(new UserProgressNotifier(actionId, user.Guid, startTime, initialState));
            return compositeNotifier;
        }

        private CompositeNotifier createDatabaseOnlyNotifier(int actionId, ProgressNotifierInitialState initialState, Base.DTO.Users.UserDto user, DateTime startTime)
        {
            var compositeNotifier = new CompositeNotifier();
            compositeNotifier.AttachNotifier(new UserActionDatabaseProgressNotifier(actionId, initialState, _userActionLogsRepository));
            return compositeNotifier;
        }

        /// <summary>
        /// A DatabaseDiagram job gets a random id from 0 to 32766, since Next excludes
        /// short.MaxValue, and no log row is written. It can repeat another action's id. Every
        /// other type blocks on the async log insert.
        /// </summary>
        private int createActionId(ProgressNotifierInitialState initialState, Base.DTO.Users.UserDto user, DateTime startTime)
        {
            //database diagram task skip UserAction database logging
            const ProgressJobTypeEnum dataBaseDiagram = ProgressJobTypeEnum.DatabaseDiagram;
            if (initialState.Type == dataBaseDiagram)
            {
                return new Random().Next(short.MaxValue);
            }

            return handleDefaultActionIdCreation(initialState, user, startTime).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Creates the log row first because the context resolver needs its id. user?.Id lets the
        /// row be written without a user.
        /// </summary>
        private async Task<int> handleDefaultActionIdCreation(ProgressNotifierInitialState initialState, Base.DTO.Users.UserDto user, DateTime startTime)
        {
            var actionId = await _userActionLogsRepository.CreateUserActionLog(initialState.TenantId, user?.Id, startTime, initialState.Type);
            await _userActionContextResolverService.ResolveUserActionContext(actionId, initialState);
            return actionId;
        }
    }
}
