/*
 * Finds external directory users that fall under an expiration policy, opens violations and
 * resolver tasks for them, and later drives each violation through reminders, an optional
 * automatic deletion and completion. DetectNewPolicyViolations filters the tenant's external
 * users, then creates all violations in one batch and the tasks one violation at a time.
 * ProcessPolicyViolation handles one active violation and returns early unless a reminder is due
 * or the resolving period has ended. Each public method reads the clock once, so every email built
 * in one call carries the same timestamp, and each returns the emails to send rather than sending
 * them.
 */
namespace MivaVex.SecurityManager.Business.Policies.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using MivaVex.SecurityManager.Base;
    using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
    using MivaVex.SecurityManager.Base.Enums.Policies;
    using MivaVex.SecurityManager.Base.Enums.Tasks;
    using MivaVex.SecurityManager.Base.Interfaces.Repositories;
    using MivaVex.SecurityManager.Base.Policies;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
    using MivaVex.SecurityManager.Business.Email.Templates.Policies;
    using MivaVex.SecurityManager.Business.Policies.Actions;
    using MivaVex.SecurityManager.Business.Policies.Interfaces;
    using MivaVex.SecurityManager.Business.RoleBasedSecurity;
    using MivaVex.SecurityManager.Business.Services.Contracts;

    public class ExternalUsersExpirationPolicyManager : PolicyManagerBase<ExternalUsersExpirationPolicyOptions>
    {
        /// <summary>
        /// Builds the action manager that performs the DeleteUserFromAad automatic action in
        /// ProcessPolicyViolation.
        /// </summary>
        private readonly IPolicyActionManagerFactory _policyActionManagerFactory;
        /// <summary>
        /// Supplies the resolver ids for each new violation, derived from the policy options.
        /// </summary>
        private readonly IPolicyResolversService _policyResolversService;

        public override PolicyTypeEnum PolicyType => PolicyTypeEnum.ExternalUsersExpiration;

        public override PolicyResourceTypeEnum ResourceType => PolicyResourceTypeEnum.ExternalUser;

        public ExternalUsersExpirationPolicyManager(
            TenantInfo tenantInfo,
            ExternalUsersExpirationPolicyOptions policyOptions,
            IPrincipalRepository principalRepository,
            IPolicyEnforcementRepository policyEnforcementRepository,
            IPolicyActionManagerFactory policyActionManagerFactory,
            IDateTimeProvider dateTimeProvider,
            IPolicyResolversService policyResolversService,
            ISettingsService settingsService)
            : base(tenantInfo, policyOptions, policyEnforcementRepository, principalRepository, dateTimeProvider, settingsService)
        {
            _policyActionManagerFactory = policyActionManagerFactory;
            _policyResolversService = policyResolversService;
        }

        public override async Task<IEnumerable<EmailRequestDTO>> DetectNewPolicyViolations(HashSet<int> targetResourceIds, HashSet<int> activeOrIgnoredPolicyResourceIds)
        {
            var emailsToSend = new List<EmailRequestDTO>();
            var allExternalUsers = await _principalRepository.GetAllExternalUsersFromAAD(_tenantInfo.DatabaseId);
            // Deleted users and users that already have an active or ignored violation for this
            // policy are dropped first, so this pass does not flag them again.
            var externalUsers = allExternalUsers.Where(user => !user.IsDeleted && !activeOrIgnoredPolicyResourceIds.Contains(user.PrincipalID)).ToList();

            // The two modes exclude each other: inactivity mode applies the UserInactiveDays
            // rules, otherwise only account age against IncludeUserInFlowMonths decides.
            if (_policyOptions.IsOnlyInactiveUsers)
            {
                externalUsers = await getInactiveUsers(externalUsers);
            }
            else
            {
                externalUsers = await filterRecentlyCreatedExternalUsers(externalUsers);
            }

            // Returning here keeps an empty batch away from the repository calls below, and the
            // caller gets an empty list.
            if (!externalUsers.Any())
            {
                return emailsToSend;
            }

            var utcTime = _dateTimeProvider.UtcNow;
            // One timestamp is shared by the violations, their tasks and the emails; the created
            // violations are materialized so the loop below walks them once.
            var createdPolicyViolations = (await _policyEnforcementRepository.CreatePolicyViolations(_tenantInfo.DatabaseId, externalUsers.Select(user => mapPolicyViolationEntries(user.PrincipalID)), utcTime)).ToList();
            var createdTasks = new List<CreatedPolicyViolationResolverTaskResult>();
            var resourceIdByPolicyViolationId = new Dictionary<int, int>();

            foreach (var policyViolation in createdPolicyViolations)
            {
                // Resolvers are looked up for one resource at a time because each task set belongs
                // to a single PolicyViolationId, and the map filled alongside lets the email step
                // find each task's user.
                var resolversIds = await _policyResolversService.GetPolicyViolationResolversIdsFromOptions(_tenantInfo.DatabaseId, _policyOptions, new[] { policyViolation.ResourceId });
                createdTasks.AddRange(await _policyEnforcementRepository.CreatePolicyViolationTasks(_tenantInfo.DatabaseId, policyViolation.PolicyViolationId, createPolicyViolationTaskInfo(resolversIds, utcTime)));
                resourceIdByPolicyViolationId.Add(policyViolation.PolicyViolationId, policyViolation.ResourceId);
            }

            var customizationOptions = await getEmailCustomizationOptions();

            createdTasks.ForEach(task =>
            {
                // If a task's violation is missing from the map, resourceId stays 0 and the name
                // lookup falls back to N/A, which also covers a user without a display name.
                resourceIdByPolicyViolationId.TryGetValue(task.PolicyViolationId, out var resourceId);
                var userName = externalUsers.FirstOrDefault(x => x.PrincipalID == resourceId)?.DisplayName ?? "N/A";
                emailsToSend.Add(ExternalUsersExpirationPolicyViolationEmailService.GenerateCreatedEmail(_tenantInfo, task, userName, _policyOptions, utcTime, customizationOptions));
            });

            return emailsToSend;
        }

        public override async Task<IEnumerable<EmailRequestDTO>> ProcessPolicyViolation(PolicyViolationInfo activePolicyViolation)
        {
            var emailsToSend = new List<EmailRequestDTO>();
            var externalUsers = await _principalRepository.GetAllPrincipals(_tenantInfo.DatabaseId, new List<int>() { activePolicyViolation.ResourceId });
            var externalUserInfo = externalUsers.FirstOrDefault();
            var externalUserName = externalUserInfo?.DisplayName ?? "N/A";
            // A completed violation yields no emails; the user is loaded before this check so its
            // name is ready for the reminder path.
            if (activePolicyViolation.Status == TaskStatusEnum.Done)
            {
                return emailsToSend;
            }

            var utcTime = _dateTimeProvider.UtcNow;
            var resolvers = (await _policyEnforcementRepository.GetPolicyViolationsTasksResolvers(new List<int>() { activePolicyViolation.Id })).ToList();
            if (!resolvers.Any())
            {
                return emailsToSend;
            }

            // Only the first resolver's record decides both the reminder and the deadline check,
            // so all resolvers of a violation follow one schedule; a due reminder ends the pass
            // without checking the deadline.
            if (shouldSendReminderEmail(resolvers.First()))
            {
                var customizationOptions = await getEmailCustomizationOptions();
                resolvers.ForEach(resolver =>
                {
                    emailsToSend.Add(ExternalUsersExpirationPolicyViolationEmailService.GenerateReminderEmail(_tenantInfo, activePolicyViolation, resolver, externalUserName, utcTime, customizationOptions));
                });

                return emailsToSend;
            }

            // Until the resolving period has ended nothing else happens and no email is returned.
            if (!isPolicyResolvingPeriodDone(resolvers.First()))
            {
                return emailsToSend;
            }

            // False is passed for the compliance check so completion goes ahead directly instead
            // of reloading the user to confirm the deletion.
            if (externalUserInfo?.IsDeleted == true)
            {
                emailsToSend.AddRange(await CompletePolicyViolation(null, activePolicyViolation, null, false)); //User is deleted by 3rd party, complete policy
                return emailsToSend;
            }

            // Once the period is over and the user still exists, the configured automatic action
            // decides; with None the violation stays open and no email is returned.
            switch (_policyOptions.AutomaticActionIfNotResolved)
            {
                case PolicyAutomaticActionTypeEnum.None:
                    break;

                case PolicyAutomaticActionTypeEnum.DeleteUserFromAad:
                    await _policyActionManagerFactory.CreateDeleteUserFromAadPolicyActionManager(new PolicyActionParameters(new PointServiceUser()))
                        .ExecuteBackendAction(new PolicyBaseActionDTO
                        {
                            TenantId = _tenantInfo.DatabaseId,
                            TenantGuid = _tenantInfo.TenantId.ToString(),
                            PolicyViolationId = activePolicyViolation.Id
                        });

                    // The violation is closed with the compliance check off, so completion does
                    // not depend on the user already reading as deleted after the backend action.
                    emailsToSend.AddRange(await CompletePolicyViolation(null, activePolicyViolation, null, false));
                    break;

                default:
                    // Any other action value is unsupported for this policy type and raises
                    // instead of leaving the violation unhandled.
                    throw new ArgumentOutOfRangeException($"Automatic action {_policyOptions.AutomaticActionIfNotResolved.GetDescription()} is not supported for {PolicyType.GetDescription()} policy.");
            }

            return emailsToSend;
        }

        public override async Task<IEnumerable<EmailRequestDTO>> CompletePolicyViolation(int? completedByUserId, PolicyViolationInfo policyViolation, string comment, bool checkIfPolicyIsCompliant = true)
        {
            var emailsToSend = new List<EmailRequestDTO>();
            var externalUsers = await _principalRepository.GetAllPrincipals(_tenantInfo.DatabaseId, new List<int>() { policyViolation.ResourceId });
            var externalUserInfo = externalUsers.FirstOrDefault();
            var isUserDeleted = externalUserInfo?.IsDeleted == true;

            // With the compliance check on, the violation counts as resolved only when the user is
            // deleted; a user that is still present or not found keeps it open. Example: check on
            // and IsDeleted false returns nothing, while with check off it completes whatever the
            // user state.
            if (policyViolation.Status == TaskStatusEnum.Done || (checkIfPolicyIsCompliant && !isUserDeleted))
            {
                return emailsToSend;
            }

            var utcTime = _dateTimeProvider.UtcNow;
            await completePolicyViolation(policyViolation.Id, utcTime, comment, completedByUserId);

            var allResolversIds = (await _policyEnforcementRepository.GetPolicyViolationsTasksResolvers(new List<int>() { policyViolation.Id }, true)).ToList();
            var externalUserName = externalUserInfo?.DisplayName ?? "N/A";
            // Completion emails go only to resolvers of the highest step; resolvers at steps 1, 1
            // and 2 mean only the step-2 resolver is emailed.
            var latestStep = allResolversIds.Max(x => x.Step);
            var latestStepResolvers = allResolversIds.Where(x => x.Step == latestStep);
            var customizationOptions = await getEmailCustomizationOptions();
            latestStepResolvers.ForEach(resolver =>
                {
                    emailsToSend.Add(ExternalUsersExpirationPolicyViolationEmailService.GenerateCompletedEmail(_tenantInfo, resolver, externalUserName, isUserDeleted, utcTime, customizationOptions));
                });

            return emailsToSend;
        }

        /// <summary>
        /// Keeps users that look inactive for at least UserInactiveDays, loading their details to
        /// read login time, account state and creation time.
        /// </summary>
        private async Task<List<PrincipalInfo>> getInactiveUsers(List<PrincipalInfo> externalUsers)
        {
            if (!externalUsers.Any())
            {
                return new List<PrincipalInfo>();
            }

            var firstInstallationDate = _tenantInfo.FirstInstallationDate;
            var inactivityDateTime = _dateTimeProvider.UtcNow.AddDays(-_policyOptions.UserInactiveDays);
            // If FirstInstallationDate is null the lifted comparison is false, so a missing login
            // time is then never counted as inactivity.
            var shouldAssumeEmptyLastLoggedInAsInactive = _dateTimeProvider.UtcNow > firstInstallationDate?.AddDays(_policyOptions.UserInactiveDays);

            var users = await _principalRepository.GetAllUsersDetails(_tenantInfo.DatabaseId, externalUsers.Select(x => x.PrincipalID));
            // A user qualifies through any one of the three signals but must also have been
            // created before the threshold. Example with UserInactiveDays 30 on day 100: threshold
            // day 70; created day 50 with last login day 60 qualifies, created day 80 never does.
            // A null LastLoggedIn makes the < comparison false, so only the flag can count it.
            return users
                .Where(x => (!x.LastLoggedIn.HasValue && shouldAssumeEmptyLastLoggedInAsInactive || x.LastLoggedIn < inactivityDateTime || x.AccountEnabled == false) && x.CreatedOn <= inactivityDateTime)
                .Cast<PrincipalInfo>().ToList();
        }

        /// <summary>
        /// Keeps users created at least IncludeUserInFlowMonths months ago, so newer accounts stay
        /// out of the flow for that span; with 3 the cutoff is three calendar months before now.
        /// </summary>
        private async Task<List<PrincipalInfo>> filterRecentlyCreatedExternalUsers(IReadOnlyCollection<PrincipalInfo> externalUsers)
        {
            if (!externalUsers.Any())
            {
                return new List<PrincipalInfo>();
            }

            var monthsOutsideFlow = _policyOptions.IncludeUserInFlowMonths;
            var users = await _principalRepository.GetAllUsersDetails(_tenantInfo.DatabaseId, externalUsers.Select(x => x.PrincipalID));
            return users
                .Where(x => x.CreatedOn <= _dateTimeProvider.UtcNow.AddMonths(-monthsOutsideFlow))
                .Cast<PrincipalInfo>().ToList();
        }
    }
}
