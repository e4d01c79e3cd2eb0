/*
 * Provides the shared base for policy managers. It holds the tenant, the typed policy options and
 * the repositories. Detecting, processing and completing violations are left abstract for
 * subclasses, which get protected helpers. The helpers build new violation entries and tasks whose
 * due date is a number of work days taken from the options, and decide whether today is a reminder
 * day or a resolver's deadline has passed. They also complete a violation in the repository,
 * falling back to the point service user, and then re-read it. Another helper loads the tenant's
 * email logo for templates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Email.Templates.Policies;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Policies.Managers
{
    /// <summary>
    /// TPolicyOptions lets each subclass read its own option fields through _policyOptions while
    /// the helpers here use only the base PolicyOptions members.
    /// </summary>
    public abstract class PolicyManagerBase<TPolicyOptions> : IPolicyManager
        where TPolicyOptions : PolicyOptions
    {
        protected readonly TenantInfo _tenantInfo;
        protected readonly TPolicyOptions _policyOptions;
        protected readonly IDateTimeProvider _dateTimeProvider;
        protected readonly ISettingsService _settingsService;

        protected readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        protected readonly IPrincipalRepository _principalRepository;

        public abstract PolicyTypeEnum PolicyType { get; }
        public abstract PolicyResourceTypeEnum ResourceType { get; }

        #region Constructors

        protected PolicyManagerBase(TenantInfo tenantInfo, TPolicyOptions policyOptions, IPolicyEnforcementRepository policyEnforcementRepository,
            IPrincipalRepository principalRepository, IDateTimeProvider dateTimeProvider, ISettingsService settingsService)
        {
            _tenantInfo = tenantInfo;
            _policyOptions = policyOptions;
            _policyEnforcementRepository = policyEnforcementRepository;
            _principalRepository = principalRepository;
            _dateTimeProvider = dateTimeProvider;
            _settingsService = settingsService;
        }

        #endregion

        public abstract Task<IEnumerable<EmailRequestDTO>> DetectNewPolicyViolations(HashSet<int> targetResourceIds, HashSet<int> activeOrIgnoredPolicyResourceIds);

        public abstract Task<IEnumerable<EmailRequestDTO>> ProcessPolicyViolation(PolicyViolationInfo activePolicyViolation);

        public abstract Task<IEnumerable<EmailRequestDTO>> CompletePolicyViolation(int? completedByUserId, PolicyViolationInfo policyViolation, string comment,
            bool checkIfPolicyIsCompliant = true);

        /// <summary>
        /// The due date is derived from the same dateTime passed as the task time, so start and
        /// deadline always share one base, and the category follows PolicyType.
        /// </summary>
        protected NewPolicyViolationTaskInfo createPolicyViolationTaskInfo(IEnumerable<int> resolverIds, DateTime dateTime)
        {
            return new NewPolicyViolationTaskInfo(resolverIds, PolicyType.GetTaskCategory(), dateTime, getDueDate(dateTime));
        }

        protected NewPolicyViolationEntry mapPolicyViolationEntries(int resourceId)
        {
            // The current options are serialized to JSON and stored with the entry, alongside the
            // numeric policy and resource type values.
            return new NewPolicyViolationEntry
            {
                ResourceId = resourceId,
                Type = (int)PolicyType,
                ResourceType = (int)ResourceType,
                PolicyOptionsJson = PolicyOptions.ConvertOptionsToJson(this._policyOptions)
            };
        }

        protected bool shouldRunToday(DateTime date)
        {
            // Only the calendar date of the UTC clock is compared, because .Date drops the current
            // time of day.
            return _dateTimeProvider.UtcNow.Date.IsSameDate(date);
        }

        protected bool shouldSendReminderEmail(PolicyViolationResolverInfo resolver)
        {
            if (_policyOptions.ShouldSendReminderEmail)
            {
                // Counts DaysToSendReminder work days back from the due date in local time. For
                // example, with 2 the reminder date is two work days before the due date, and a
                // reminder is due only if that date is today.
                var reminderDate = resolver.DueDate.ToLocalTime().AddWorkDays(-_policyOptions.DaysToSendReminder);

                return this.shouldRunToday(reminderDate);
            }

            return false;
        }

        protected bool isPolicyResolvingPeriodDone(PolicyViolationResolverInfo resolver)
        {
            // The due date is compared with midnight today UTC. A due date of exactly today at
            // midnight is therefore not yet past, and the period ends from the next day.
            return resolver.DueDate < _dateTimeProvider.UtcNow.Date;
        }

        protected DateTime getDueDate(DateTime dateTime)
        {
            // Adds DaysToResolvePolicy work days to dateTime, so the result moves only by the work
            // days AddWorkDays counts.
            return dateTime.AddWorkDays(_policyOptions.DaysToResolvePolicy);
        }

        protected async Task<PolicyViolationInfo> completePolicyViolation(int policyViolationId, DateTime utcTime, string comment = null,
            int? completedByUserId = null)
        {
            // With no user given, the completion is attributed to the point service principal,
            // found by its user name in this tenant's database.
            if (!completedByUserId.HasValue)
            {
                //> Get pointService user Id 
                var pointServiceUser = await _principalRepository
                    .GetPrincipalForUserName(_tenantInfo.DatabaseId, PointServiceUser.PointServiceUserName);

                completedByUserId = pointServiceUser.Id;
            }

            await _policyEnforcementRepository.CompletePolicyViolation(policyViolationId, completedByUserId.Value, TaskStatusEnum.Completed,
                utcTime, comment);

            // Re-reads the violation after the update so callers get the stored, completed state
            // rather than their earlier copy.
            return await _policyEnforcementRepository.GetPolicyViolation(policyViolationId);
        }

        protected async Task<PolicyViolationEmailCustomizationOptions> getEmailCustomizationOptions()
        {
            // Only LogoUrl is copied from the tenant's email settings into the template options.
            var emailSettings = await _settingsService.GetEmailSettings(_tenantInfo.DatabaseId);

            return new PolicyViolationEmailCustomizationOptions
            {
                LogoUrl = emailSettings.LogoUrl
            };
        }
    }
}
