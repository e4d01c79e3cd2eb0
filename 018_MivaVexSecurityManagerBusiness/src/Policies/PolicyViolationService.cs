/*
 * Assembles the details view of one policy violation for a user allowed to see it: the violation's
 * base facts with a readable resource name, plus a timeline. Access is checked first. The
 * violation, its log entries and its resolver tasks are then read from the enforcement repository,
 * and each is mapped into a timeline DTO by the protected helpers. The detection entry is added
 * before the log and task-creation entries, which are kept in time order. A resolved entry closes
 * the timeline, but only once the violation is completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Policies;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.DTO.Policies.Flow;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Exceptions.Policies;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;

using PolicyViolationLogEntry = MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies.PolicyViolationLogEntry;

namespace MivaVex.SecurityManager.Business.Policies
{
    public class PolicyViolationService : IPolicyViolationService
    {
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IPrincipalRepository _principalRepository;

        public PolicyViolationService(IPolicyEnforcementRepository policyEnforcementRepository, ISitesRepository sitesRepository, IPrincipalRepository principalRepository)
        {
            _policyEnforcementRepository = policyEnforcementRepository;
            _sitesRepository = sitesRepository;
            _principalRepository = principalRepository;
        }

        public async Task<PolicyViolationInfoDTO> GetPolicyViolationTaskDetails(int tenantId,int policyViolationId, IPointSecurityContext pointSecurityContext)
        {
            // Access is granted to point admins, meaning users with global write access, and to
            // principals holding a task for this violation. Anyone else gets
            // PolicyViolationForbiddenException before any violation data is read.
            var currentUser = pointSecurityContext.GetUser(tenantId);
            var isPointAdmin = pointSecurityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess;
            // This resolver list serves both the access check and the task-creation entries of the
            // timeline.
            var usersWithTask = (await _policyEnforcementRepository.GetPolicyViolationsTasksResolvers(new List<int> { policyViolationId }, true)).ToList();
            var isUserResolver = usersWithTask.FirstOrDefault(u => u.PrincipalId == currentUser.Id) != null;

            if (!isPointAdmin && !isUserResolver)
            {
                throw new PolicyViolationForbiddenException(policyViolationId, currentUser.Name);
            }

            var policyViolationInfo = await _policyEnforcementRepository.GetPolicyViolation(policyViolationId);
            var policyViolationDetails = await mapPolicyViolationBaseInfo(policyViolationInfo);

            List<PolicyViolationTimelineDTO> actionFlowInfos = new List<PolicyViolationTimelineDTO>();
            var logEntries = await _policyEnforcementRepository.GetPolicyViolationLogs(policyViolationId);
            // An Ignored log entry gets no timeline entry of its own; it only marks the final
            // resolved entry as ignored.
            var isPolicyViolationIgnored = logEntries.FirstOrDefault(pv => pv.LogType == (int) PolicyLogTypeEnum.Ignored) != null;
            actionFlowInfos.AddRange(logEntries
                                         .Where(pv => pv.LogType != (int)PolicyLogTypeEnum.Ignored)
                                         .Select(this.mapPolicyViolationLogs));
            actionFlowInfos.AddRange(this.mapTaskCreationInfo(usersWithTask));
            // Logs and task batches come from separate sources, so they are merged and sorted by
            // CreatedOn here. OrderBy is stable, so when times are equal, log entries stay ahead
            // of task entries.
            actionFlowInfos = actionFlowInfos.OrderBy(f => f.CreatedOn).ToList();

            policyViolationDetails.Timeline.Add(this.mapPolicyViolationDetectedInfo(policyViolationInfo));
            policyViolationDetails.Timeline.AddRange(actionFlowInfos);
            // The resolved entry reads CompletedOn as a value, and it is added only for completed
            // violations.
            if (policyViolationInfo.Status == TaskStatusEnum.Completed)
            {
                policyViolationDetails.Timeline.Add(this.mapPolicyViolationResolvedInfo(policyViolationInfo, isPolicyViolationIgnored));
            }

            return policyViolationDetails;
        }

        /// <summary>
        /// Looks up a display name for the violated resource: a site's name by its database id, or
        /// a user's display name. A missing site or user leaves the name null, while any other
        /// resource type throws ArgumentOutOfRangeException.
        /// </summary>
        protected async Task<PolicyViolationInfoDTO> mapPolicyViolationBaseInfo(PolicyViolationInfo policyViolationInfo)
        {
            string resourceName = null;
            switch (policyViolationInfo.ResourceType)
            {
                case PolicyResourceTypeEnum.Site:
                    resourceName = ((SiteInfoBase)await _sitesRepository.GetConnectedSiteCollectionByDbId(policyViolationInfo.ResourceId, CancellationToken.None))?.SiteName;
                    break;
                case PolicyResourceTypeEnum.User:
                    resourceName = (await _principalRepository.GetUser(policyViolationInfo.ResourceId))?.DisplayName;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(
                        $"Resource name fetch not defined for {policyViolationInfo.ResourceType}");
            }
            return new PolicyViolationInfoDTO
            {
                Type = policyViolationInfo.Type,
                ResourceId = policyViolationInfo.ResourceId,
                ResourceType = policyViolationInfo.ResourceType,
                ResourceName = resourceName,
                Status = policyViolationInfo.Status,
                CurrentStep = policyViolationInfo.CurrentStep,
                PolicyViolationOptions = policyViolationInfo.PolicyOptions,
            };
        }

        /// <summary>
        /// The detection entry has no stored log row; it is attributed to the service user and
        /// dated by the violation's creation time.
        /// </summary>
        protected PolicyViolationTimelineDTO mapPolicyViolationDetectedInfo(PolicyViolationInfo policyViolationInfo)
        {
            return new PolicyViolationTimelineDTO
            {
                PrincipalDisplayName = PointServiceUser.PointServiceUserName,
                CreatedOn = policyViolationInfo.CreatedOn,
                Type = PolicyLogTypeEnum.ViolationFound
            };
        }

        /// <summary>
        /// Builds the closing entry from the violation's completion fields, and expects CompletedOn
        /// to be set.
        /// </summary>
        protected PolicyViolationTimelineResolvedDTO mapPolicyViolationResolvedInfo(PolicyViolationInfo policyViolationInfo, bool isPolicyViolationIgnored)
        {
            return new PolicyViolationTimelineResolvedDTO
            {
                PrincipalId = policyViolationInfo.CompletedBy,
                PrincipalDisplayName = policyViolationInfo.CompletedByDisplayName,
                CreatedOn = policyViolationInfo.CompletedOn.Value,
                Comment = policyViolationInfo.Comment,
                IsIgnored = isPolicyViolationIgnored,
            };
        }

        /// <summary>
        /// Emits one entry per resolver step, in ascending step order, listing the principals who
        /// got tasks at that step. The first step is reported as TasksCreated and every later one
        /// as TasksRecreated. For example, resolvers at steps 2, 1 and 1 give a TasksCreated entry
        /// listing the two step-1 principals, then a TasksRecreated entry for step 2. As an
        /// iterator, it runs only when the caller enumerates it.
        /// </summary>
        protected IEnumerable<PolicyViolationTimelineTasksCreatedDTO> mapTaskCreationInfo(IEnumerable<PolicyViolationResolverInfo> policyViolationResolvers)
        {
            var groupedResolvers = policyViolationResolvers.GroupBy(pv => pv.Step);
            PolicyLogTypeEnum type = PolicyLogTypeEnum.TasksCreated;
            foreach (var ResolversPerStep in groupedResolvers.OrderBy(rg => rg.Key))
            {
                // Each step's batch is dated by the RequestedOn of the first resolver in that
                // group.
                DateTime creationDate = ResolversPerStep.First().RequestedOn;
                yield return new PolicyViolationTimelineTasksCreatedDTO
                {
                    Type = type,
                    PrincipalDisplayName = PointServiceUser.PointServiceUserName,
                    CreatedOn = creationDate,
                    TasksAssignedToPrincipals = ResolversPerStep
                                                .Select(pr => new PolicyUserTaskInfoDTO
                                                {
                                                    PrincipalId = pr.PrincipalId,
                                                    DisplayName = pr.DisplayName
                                                })
                                                .ToList()
                };

                // Set up the next iteration
                type = PolicyLogTypeEnum.TasksRecreated;
            }
        }

        /// <summary>
        /// Maps a stored log row to the timeline DTO for its kind. Vote rows parse their InfoJson
        /// into vote details, and comment rows use InfoJson directly as the comment text. Every
        /// other log type becomes an action entry, with ActionType cast to ProgressJobTypeEnum and
        /// the details JSON passed through unchanged.
        /// </summary>
        protected PolicyViolationTimelineDTO mapPolicyViolationLogs(PolicyViolationLogEntry logEntry)
        {
            if (logEntry.LogType == (int)PolicyLogTypeEnum.Vote)
            {
                OrphanedPolicyVoteActionDTO policyVote = OrphanedPolicyVoteActionDTO.GetVoteFromJson(logEntry.InfoJson);
                return new PolicyViolationTimelineVoteDTO
                {
                    Type = (PolicyLogTypeEnum)logEntry.LogType,
                    PrincipalId = logEntry.PrincipalId,
                    PrincipalDisplayName = logEntry.PrincipalDisplayName,
                    CreatedOn = logEntry.CreatedOn,
                    VoteType = policyVote.VoteType,
                    VoteForExistingMemberId = policyVote.VoteForExistingMemberId,
                    VoteForExistingMemberDisplayName = policyVote.VoteForExistingMemberDisplayName,
                    VoteForNewOwner = policyVote.VoteForNewOwner,
                    Comment = policyVote.Comment,
                };
            }
            else if (logEntry.LogType == (int) PolicyLogTypeEnum.CommentAdded)
            {
                return new PolicyViolationTimelineDTO
                {
                    Type = (PolicyLogTypeEnum)logEntry.LogType,
                    PrincipalId = logEntry.PrincipalId,
                    PrincipalDisplayName = logEntry.PrincipalDisplayName,
                    CreatedOn = logEntry.CreatedOn,
                    Comment = logEntry.InfoJson
                };
            }
            else
            {
                return new PolicyViolationTimelineActionDTO
                {
                    Type = (PolicyLogTypeEnum)logEntry.LogType,
                    PrincipalId = logEntry.PrincipalId,
                    PrincipalDisplayName = logEntry.PrincipalDisplayName,
                    CreatedOn = logEntry.CreatedOn,
                    ActionType = (ProgressJobTypeEnum)logEntry.ActionType,
                    DetailsJson = logEntry.DetailsJson,
                    InitialDetailsJson = logEntry.InitialDetailsJson
                };
            }
        }
    }
}
