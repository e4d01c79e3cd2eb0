/*
 * Detects and follows up violations of the orphaned groups and teams policy for a tenant's sites,
 * and returns the email requests each step produces instead of sending them. One process handler
 * is picked in the constructor from the configured process type and stays fixed for the object's
 * lifetime. For new violations it decides whether tasks go to principals or the violation is
 * completed automatically. It also supplies next-step resolvers and the total step count.
 * Detection skips resources that already have an active or ignored violation, creates violations
 * for groups the repository's orphaned-group query returns, lets the handler classify them, then
 * creates tasks or completes them. Processing an active violation sends reminders, waits for the
 * resolving period, completes the violation when it no longer applies or the last step has no
 * pending tasks, or delegates it to the next step.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Email.Templates.Policies;
using MivaVex.SecurityManager.Business.Policies.Actions;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Managers.OrphanedGroupsAndTeamsPolicy
{
    public class OrphanedGroupsAndTeamsPolicyManager : PolicyManagerBase<OrphanedGroupsAndTeamsPolicyOptions>
    {
        /// <summary>
        /// Completion comment used when the last step is reached, the group still violates the
        /// policy and no task of that step is pending.
        /// </summary>
        public const string POLICY_COMPLETED_AUTOMATICALLY_NO_PENDING_TASKS = "Resolved automatically by MivaVex Point. There are no pending tasks present but the policy is still violated";
        /// <summary>
        /// Completion comment stored on violations that the handler resolved automatically during
        /// detection.
        /// </summary>
        public const string POLICY_COMPLETED_AUTOMATICALLY = "Resolved automatically by MivaVex Point";

        private readonly ISitesRepository _sitesRepository;
        private readonly IAuditService _auditService;
        private readonly IPolicyActionManagerFactory _policyActionManagerFactory;
        private readonly IMapper _mapper;

        private readonly IPolicyResolversService _policyResolversService;

        /// <summary>
        /// Chosen once by initializeHandler; all later decisions about steps, resolvers and
        /// automatic handling go through it.
        /// </summary>
        private readonly IOrphanedGroupsProcessHandler _orphanedGroupsProcessHandler;
        public override PolicyTypeEnum PolicyType => PolicyTypeEnum.OrphanedGroups;
        public override PolicyResourceTypeEnum ResourceType => PolicyResourceTypeEnum.Site;

        public OrphanedGroupsAndTeamsPolicyManager(TenantInfo tenantInfo,
                                                   OrphanedGroupsAndTeamsPolicyOptions policyOptions,
                                                   IPolicyEnforcementRepository policyEnforcementRepository,
                                                   IPrincipalRepository principalRepository,
                                                   ISitesRepository sitesRepository,
                                                   IDateTimeProvider dateTimeProvider,
                                                   IAuditService auditService,
                                                   IPolicyActionManagerFactory policyActionManagerFactory,
                                                   IPolicyResolversService policyResolversService,
                                                   ISettingsService settingsService,
                                                   IMapper mapper)
            : base(tenantInfo, policyOptions, policyEnforcementRepository, principalRepository, dateTimeProvider, settingsService)
        {
            _sitesRepository = sitesRepository;
            _auditService = auditService;
            _policyActionManagerFactory = policyActionManagerFactory;
            _policyResolversService = policyResolversService;
            _mapper = mapper;

            // Built last because the handlers take _policyResolversService, _auditService,
            // _policyActionManagerFactory and _mapper, which must already be assigned above; the
            // base constructor supplies the tenant, options, principal repository and date-time
            // provider.
            _orphanedGroupsProcessHandler = initializeHandler();
        }

        /// <summary>
        /// Maps each of the three process types to its handler, each built with only the
        /// dependencies it takes; any other enum value throws ArgumentOutOfRangeException, so
        /// construction fails for an unsupported configuration.
        /// </summary>
        private IOrphanedGroupsProcessHandler initializeHandler()
        {
            switch (_policyOptions.ProcessType)
            {
                case OrphanedGroupsAndTeamsPolicyProcessTypeEnum.SingleStage:
                    return new SingleStageOrphanedGroupsAndTeamsPolicyProcessHandler(_tenantInfo, _policyOptions, _policyResolversService);
                case OrphanedGroupsAndTeamsPolicyProcessTypeEnum.TwoStage:
                    return new TwoStageOrphanedGroupsAndTeamsPolicyProcessHandler(_tenantInfo, _principalRepository, _policyResolversService);
                case OrphanedGroupsAndTeamsPolicyProcessTypeEnum.Automatic:
                    return new AutomaticOrphanedGroupsAndTeamsPolicyProcessHandler(_tenantInfo, _policyOptions, _principalRepository, _auditService, _policyActionManagerFactory, _policyResolversService, _dateTimeProvider, _mapper);
                default:
                    throw new ArgumentOutOfRangeException($"Unknown value for process type: {_policyOptions.ProcessType}");
            }
        }

        public override async Task<IEnumerable<EmailRequestDTO>> DetectNewPolicyViolations(HashSet<int> targetResourceIds, HashSet<int> activeOrIgnoredPolicyResourceIds)
        {
            var emailsToSend = new List<EmailRequestDTO>();

            // Lazy filter, evaluated inside the repository query; for example targets {1, 2, 3}
            // with {2} already active or ignored leaves {1, 3} to check.
            IEnumerable<int> notViolatedGroupIds = targetResourceIds.Where(x => !activeOrIgnoredPolicyResourceIds.Contains(x));

            var newlyDetectedOrphanedGroups = (await getGroupsThatViolatePolicy(notViolatedGroupIds)).ToList();
            // When no unviolated resource is orphaned, nothing is written to the repository and an
            // empty list is returned.
            if (!newlyDetectedOrphanedGroups.Any()) return emailsToSend;

            // One timestamp is shared by the created violations, their tasks and every email from
            // this detection run.
            DateTime utcTime = getDate();

            // One violation entry is created per detected group, keyed by its site id as the
            // resource id.
            var createdOrphanedGroupsPolicyViolations = await _policyEnforcementRepository
                .CreatePolicyViolations(_tenantInfo.DatabaseId, newlyDetectedOrphanedGroups.Select(x => mapPolicyViolationEntries(x.SiteId)), utcTime);

            // Indexed by site id so each created violation can be matched back to the row that
            // caused it; two rows with the same site id would make ToDictionary throw
            // ArgumentException.
            var groupsThatViolatePolicyBySiteId = newlyDetectedOrphanedGroups.ToDictionary(gv => gv.SiteId);

            var orphanedGroupPolicyViolationDictionary = new Dictionary<int, OrphanedGroupPolicyViolationInfo>();

            // Keyed by the new PolicyViolationId, each entry pairs the stored violation with its
            // detection row, found through the violation's ResourceId.
            createdOrphanedGroupsPolicyViolations.ForEach(groupViolation =>
                orphanedGroupPolicyViolationDictionary[groupViolation.PolicyViolationId] = new OrphanedGroupPolicyViolationInfo
                {
                    PolicyViolation = groupViolation,
                    GroupThatViolatesOwnersCount = groupsThatViolatePolicyBySiteId[groupViolation.ResourceId]
                });

            // The handler returns one handling result per violation;
            // processHandledPolicyViolations looks these results up by resource id.
            var processHandlingResult = await _orphanedGroupsProcessHandler.HandleDetectedPolicyViolations(orphanedGroupPolicyViolationDictionary);

            return await processHandledPolicyViolations(orphanedGroupPolicyViolationDictionary.Values.ToList(),
                                                        processHandlingResult, utcTime);
        }

        /// <summary>
        /// Steps an active violation forward by one decision per call: reminders, waiting,
        /// completion or delegation to the next step. Exactly one of these outcomes produces the
        /// returned emails.
        /// </summary>
        public override async Task<IEnumerable<EmailRequestDTO>> ProcessPolicyViolation(PolicyViolationInfo activePolicyViolation)
        {
            var emailsToSend = new List<EmailRequestDTO>();

            // A violation already marked completed produces no emails and no repository changes.
            if (activePolicyViolation.Status == TaskStatusEnum.Completed)
            {
                return emailsToSend;
            }
            // Only resolvers of the violation's current step count; tasks from earlier steps are
            // ignored for pending checks and completion emails.
            List<PolicyViolationResolverInfo> latestStepResolvers = await getAllLatestStepResolvers(activePolicyViolation);

            var latestStepPendingResolvers = latestStepResolvers
                .Where(x => x.TaskStatus == TaskStatusEnum.Pending).ToList();

            bool pendingTasksExist = latestStepPendingResolvers.Any();

            DateTime utcTime = getDate();

            var siteInfo = await getSiteInfo(activePolicyViolation.ResourceId);
            var customizationOptions = await getEmailCustomizationOptions();

            if (pendingTasksExist)
            {
                // Whether a reminder is due is judged from the first pending resolver only; when
                // it is due, every pending resolver gets a reminder and this call stops there.
                if (shouldSendReminderEmail(latestStepPendingResolvers.First()))
                {
                    latestStepPendingResolvers.ForEach(resolver =>
                        emailsToSend.Add(OrphanedGroupsAndTeamsPolicyViolationEmailService.GenerateReminderEmail(_tenantInfo, activePolicyViolation, resolver, siteInfo, utcTime, _policyOptions.ProcessType, activePolicyViolation.CurrentStep, customizationOptions)));
                    return emailsToSend;
                }

                // The resolving period is measured from the first current-step resolver. While it
                // has not ended and tasks are pending, the violation is left unchanged.
                if (!isPolicyResolvingPeriodDone(latestStepResolvers.First()))
                {
                    return emailsToSend;
                }
            }

            // Reached when no tasks are pending or the resolving period is over. If the group no
            // longer violates, the violation is completed and every current-step resolver is told.
            if (!await doesResourceStillViolatePolicy(activePolicyViolation.ResourceId))
            {
                return await completePolicyViolation(activePolicyViolation, utcTime, siteInfo, latestStepResolvers);
            }

            // At the final step the violation is never delegated further. Pending tasks keep it
            // open; otherwise it is closed with the no-pending-tasks comment even though the group
            // still violates.
            if (activePolicyViolation.CurrentStep == _orphanedGroupsProcessHandler.GetTotalNumberOfSteps())
            {
                if (pendingTasksExist)
                {
                    return emailsToSend;
                }
                return await completePolicyViolation(activePolicyViolation, utcTime, siteInfo, latestStepResolvers, POLICY_COMPLETED_AUTOMATICALLY_NO_PENDING_TASKS);
            }

            // Example: with 2 total steps and CurrentStep 1, all tasks resolved and the group
            // still orphaned, the handler's resolvers receive new tasks and the emails are
            // numbered step 2.
            var nextStepResolverIds = await _orphanedGroupsProcessHandler.GetTaskResolversForNextStep(activePolicyViolation);

            // The violation goes back to Pending while the new step's tasks are open.
            var policyViolationUpdateInfo = new PolicyViolationUpdateInfo()
            {
                Status = TaskStatusEnum.Pending
            };

            var policyViolationTaskInfo = createPolicyViolationTaskInfo(nextStepResolverIds, utcTime);

            var delegatedPolicyViolationResolvers = await _policyEnforcementRepository.DelegatePolicyViolation(_tenantInfo.DatabaseId, activePolicyViolation.Id, policyViolationUpdateInfo, policyViolationTaskInfo, utcTime);
            delegatedPolicyViolationResolvers.ForEach(task => emailsToSend.Add(OrphanedGroupsAndTeamsPolicyViolationEmailService.GenerateCreatedEmail(_tenantInfo, task, siteInfo.SiteName, siteInfo.SiteType, utcTime, _policyOptions.ProcessType, activePolicyViolation.CurrentStep + 1, customizationOptions)));
            return emailsToSend;
        }

        /// <summary>
        /// Completes a violation on request and returns completion emails for its current-step
        /// resolvers.
        /// </summary>
        public override async Task<IEnumerable<EmailRequestDTO>> CompletePolicyViolation(int? completedByUserId, PolicyViolationInfo policyViolation,
                                                                                         string comment, bool checkIfPolicyIsCompliant = true)
        {
            // Despite its name, a true value means nothing is done. That happens when the
            // violation is already completed, or when the compliance check is enabled and the
            // group still violates; passing false skips the check and always completes an open
            // violation.
            bool shouldComplete = policyViolation.Status == TaskStatusEnum.Completed
                                  || (checkIfPolicyIsCompliant && await doesResourceStillViolatePolicy(policyViolation.ResourceId));

            if (shouldComplete)
            {
                return new List<EmailRequestDTO>();
            }

            DateTime utcTime = getDate();
            var siteInfo = await getSiteInfo(policyViolation.ResourceId);
            var resolvers = await getAllLatestStepResolvers(policyViolation);

            return await completePolicyViolation(policyViolation, utcTime, siteInfo, resolvers, comment, completedByUserId);
        }

        /// <summary>
        /// Splits the new violations by the handler's status for their resource: Pending ones get
        /// tasks, every other status is treated as completed automatically. A resource missing from
        /// the results throws KeyNotFoundException.
        /// </summary>
        private async Task<List<EmailRequestDTO>> processHandledPolicyViolations(List<OrphanedGroupPolicyViolationInfo> orphanedGroupsPolicyViolations,
                                                                                 Dictionary<int, HandledPolicyViolationInfo> handledPolicyViolations,
                                                                                 DateTime utcTime)
        {
            var pendingPolicyViolations = new List<OrphanedGroupPolicyViolationInfo>();
            var automaticallyCompletedPolicyViolations = new List<OrphanedGroupPolicyViolationInfo>();

            orphanedGroupsPolicyViolations.ForEach(policyViolation =>
            {
                int resourceId = policyViolation.PolicyViolation.ResourceId;
                if (handledPolicyViolations[resourceId].PolicyViolationStatus == TaskStatusEnum.Pending)
                {
                    pendingPolicyViolations.Add(policyViolation);
                }
                else
                {
                    automaticallyCompletedPolicyViolations.Add(policyViolation);
                }
            });

            var emailRequests = new List<EmailRequestDTO>();

            // Both groups are started before either is awaited, so their repository calls run
            // concurrently. The result lists are concatenated with pending emails first.
            var processPendingPolicyViolationTask = processPendingPolicyViolations(pendingPolicyViolations, handledPolicyViolations, utcTime);
            var processAutomaticallyCompletedPolicyViolationTask = processAutomaticallyCompletedPolicyViolations(automaticallyCompletedPolicyViolations, handledPolicyViolations, utcTime);

            await Task.WhenAll(processPendingPolicyViolationTask, processAutomaticallyCompletedPolicyViolationTask);

            emailRequests.AddRange(processPendingPolicyViolationTask.Result);
            emailRequests.AddRange(processAutomaticallyCompletedPolicyViolationTask.Result);

            return emailRequests;
        }

        /// <summary>
        /// Creates first-step tasks for each pending violation one at a time. Emails are added only
        /// when the handler asked for principals to be notified.
        /// </summary>
        private async Task<List<EmailRequestDTO>> processPendingPolicyViolations(List<OrphanedGroupPolicyViolationInfo> orphanedGroupsPolicyViolations,
                                                                                 Dictionary<int, HandledPolicyViolationInfo> handledPolicyViolations,
                                                                                 DateTime utcTime)
        {
            var emailRequests = new List<EmailRequestDTO>();

            foreach (var orphanedGroupPolicyViolationInfo in orphanedGroupsPolicyViolations)
            {
                int policyViolationId = orphanedGroupPolicyViolationInfo.PolicyViolation.PolicyViolationId;
                int resourceId = orphanedGroupPolicyViolationInfo.PolicyViolation.ResourceId;

                var handledPolicyViolationInfo = handledPolicyViolations[resourceId];

                // Tasks are created even when no email is sent, so the principals still appear as
                // resolvers of step 1.
                var createdTasks = await _policyEnforcementRepository
                    .CreatePolicyViolationTasks(_tenantInfo.DatabaseId,
                                                policyViolationId,
                                                createPolicyViolationTaskInfo(handledPolicyViolationInfo.PrincipalIds, utcTime));

                if (handledPolicyViolationInfo.ShouldSendEmailToPrincipals)
                {
                    string groupName = orphanedGroupPolicyViolationInfo.GroupThatViolatesOwnersCount.GroupName;
                    SiteTypeEnum siteType = orphanedGroupPolicyViolationInfo.GroupThatViolatesOwnersCount.SiteType;

                    // Customization options are read again for each violation that sends emails.
                    var customizationOptions = await getEmailCustomizationOptions();

                    // One created email per task, always labelled step 1 because these violations
                    // were just created.
                    emailRequests.AddRange(createdTasks.Select(task =>
                        OrphanedGroupsAndTeamsPolicyViolationEmailService
                            .GenerateCreatedEmail(_tenantInfo, task, groupName,
                                siteType, utcTime, _policyOptions.ProcessType,
                                1, customizationOptions)));
                }
            }

            return emailRequests;
        }

        /// <summary>
        /// Completes each automatically handled violation with the automatic comment. Each new
        /// owner assigned by the handler then gets an email naming the group and the managed user
        /// it stands for.
        /// </summary>
        private async Task<List<EmailRequestDTO>> processAutomaticallyCompletedPolicyViolations(List<OrphanedGroupPolicyViolationInfo> orphanedGroupsPolicyViolations,
                                                                                                Dictionary<int, HandledPolicyViolationInfo> handledPolicyViolations,
                                                                                                DateTime utcTime)
        {
            var emailRequests = new List<EmailRequestDTO>();

            foreach (var orphanedGroupPolicyViolationInfo in orphanedGroupsPolicyViolations)
            {
                int policyViolationId = orphanedGroupPolicyViolationInfo.PolicyViolation.PolicyViolationId;
                int resourceId = orphanedGroupPolicyViolationInfo.PolicyViolation.ResourceId;

                await completePolicyViolation(policyViolationId, utcTime, POLICY_COMPLETED_AUTOMATICALLY);

                // Results in this group are read as AutomaticallyHandledPolicyViolationInfo to
                // reach NewOwnerInfos; a violation with no new owners is still completed, just
                // without emails.
                var handledPolicyViolationInfo = handledPolicyViolations[resourceId] as AutomaticallyHandledPolicyViolationInfo;
                string groupName = orphanedGroupPolicyViolationInfo.GroupThatViolatesOwnersCount.GroupName;
                SiteTypeEnum siteType = orphanedGroupPolicyViolationInfo.GroupThatViolatesOwnersCount.SiteType;

                var customizationOptions = await getEmailCustomizationOptions();

                handledPolicyViolationInfo.NewOwnerInfos.ForEach(newOwnerInfo =>
                    emailRequests.Add(OrphanedGroupsAndTeamsPolicyViolationEmailService
                        .GenerateAutomaticNewOwnerEmail(_tenantInfo, newOwnerInfo.NewOwner.DisplayName, newOwnerInfo.NewOwner.Email,
                                                        groupName, siteType, utcTime, newOwnerInfo.ManagedUser.DisplayName, policyViolationId,
                                                        customizationOptions)));
            }

            return emailRequests;
        }

        /// <summary>
        /// Reads all resolvers of the violation from the repository, then keeps only those whose
        /// Step equals CurrentStep. Several resolvers can share a step.
        /// </summary>
        private async Task<List<PolicyViolationResolverInfo>> getAllLatestStepResolvers(PolicyViolationInfo policyViolation)
        {
            return (await _policyEnforcementRepository
                .GetPolicyViolationsTasksResolvers(new List<int> { policyViolation.Id }, true)).ToList()
                .Where(x => x.Step == policyViolation.CurrentStep).ToList();
        }

        /// <summary>
        /// Rechecks a single resource with the same repository query used for detection; any
        /// returned row means it still violates.
        /// </summary>
        private async Task<bool> doesResourceStillViolatePolicy(int targetResourceId)
        {
            var result = await getGroupsThatViolatePolicy(new List<int> { targetResourceId });
            return result.Any();
        }

        private Task<IEnumerable<GroupThatViolatesOwnersCount>> getGroupsThatViolatePolicy(IEnumerable<int> targetResourceIds) =>
            _policyEnforcementRepository.GetOrphanedGroups(targetResourceIds);

        /// <summary>
        /// Completes the violation through the base overload with the optional comment and user. It
        /// then builds one completed email per resolver passed in, so an empty list completes it
        /// without emails.
        /// </summary>
        private async Task<IEnumerable<EmailRequestDTO>> completePolicyViolation(PolicyViolationInfo policyViolation, DateTime utcTime, SiteInfoBase siteInfo,
                                                                                 List<PolicyViolationResolverInfo> resolvers, string comment = null,
                                                                                 int? completedByUserId = null)
        {
            var emailsToSend = new List<EmailRequestDTO>();

            var resolvedPolicyViolation = await completePolicyViolation(policyViolation.Id, utcTime, comment, completedByUserId);
            var customizationOptions = await getEmailCustomizationOptions();

            resolvers.ForEach(resolver =>
                emailsToSend.Add(OrphanedGroupsAndTeamsPolicyViolationEmailService.GenerateCompletedEmail(_tenantInfo,
                        resolvedPolicyViolation, resolver, siteInfo, utcTime, customizationOptions)));
            return emailsToSend;
        }

        /// <summary>
        /// Fetches basic info for one site with no site-type filter. FirstOrDefault yields null
        /// when the repository returns nothing.
        /// </summary>
        private async Task<SiteInfoBase> getSiteInfo(int siteId) =>
            (await _sitesRepository.GetBasicSiteInfosAsync(_tenantInfo.DatabaseId, CancellationToken.None, new List<int> { siteId }, (List<SiteTypeEnum>)null)).FirstOrDefault();

        /// <summary>
        /// Every timestamp comes from the injected provider in UTC, so tests can control time
        /// through it.
        /// </summary>
        private DateTime getDate() => _dateTimeProvider.UtcNow;
    }
}
