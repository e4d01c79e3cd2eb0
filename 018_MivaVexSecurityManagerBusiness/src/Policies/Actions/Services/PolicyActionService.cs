using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Exceptions.Policies;
using MivaVex.SecurityManager.Business.Policies.Interfaces;

namespace MivaVex.SecurityManager.Business.Policies.Actions.Services
{
    /// <summary>
    /// The actions a resolver takes on a policy violation besides fixing the resource: completing
    /// it once the resource complies, ignoring it, staying group owner and voting on an orphaned
    /// group or team. Each is logged on the violation's timeline; the emails the policy manager
    /// gives on completion are queued through the tenant's database email sender.
    /// </summary>
    public class PolicyActionService : IPolicyActionService
    {
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly IPolicyManagerFactory _policyManagerFactory;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly IDateTimeProvider _dateTimeProvider;

        public PolicyActionService(IPolicyEnforcementRepository policyEnforcementRepository,
            IPolicyManagerFactory policyManagerFactory,
            IPointSecurityContextFactory pointSecurityContextFactory,
            IEmailSenderFactory emailSenderFactory,
            IDateTimeProvider dateTimeProvider)
        {
            _policyEnforcementRepository = policyEnforcementRepository;
            _policyManagerFactory = policyManagerFactory;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _emailSenderFactory = emailSenderFactory;
            _dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Completes the violation in the user's name when its resource no longer violates the
        /// policy; otherwise it stays open.
        /// </summary>
        public async Task CheckIfPolicyCompliantAndComplete(IPrincipal currentUser, PolicyBaseActionDTO actionInfo)
        {
            var user = await getUserAllowedToAct(currentUser, actionInfo);
            var policyViolation = await _policyEnforcementRepository.GetPolicyViolation(actionInfo.PolicyViolationId);

            await completePolicyViolation(actionInfo.TenantId, user, policyViolation, actionInfo.Comment, checkIfPolicyIsCompliant: true);
        }

        /// <summary>
        /// Completes the violation without a compliance check and leaves its resource out of the
        /// policy's detection for one resolving period (the policy's working days to resolve).
        /// </summary>
        public async Task IgnorePolicyViolation(IPrincipal currentUser, PolicyBaseActionDTO actionInfo)
        {
            var user = await getUserAllowedToAct(currentUser, actionInfo);
            var policyViolation = await _policyEnforcementRepository.GetPolicyViolation(actionInfo.PolicyViolationId);
            var utcNow = _dateTimeProvider.UtcNow;

            await _policyEnforcementRepository.InsertOrUpdateIgnoredPolicy(actionInfo.TenantId, policyViolation.Type, policyViolation.ResourceId,
                utcNow.AddWorkDays(policyViolation.PolicyOptions.DaysToResolvePolicy));
            await createLog(policyViolation.Id, PolicyLogTypeEnum.Ignored, user.Id, actionInfo.Comment, utcNow);

            await completePolicyViolation(actionInfo.TenantId, user, policyViolation, actionInfo.Comment, checkIfPolicyIsCompliant: false);
        }

        /// <summary>
        /// The owner keeps the ownership: the choice is logged and the user's own task is done.
        /// </summary>
        public async Task StayGroupOwner(IPrincipal currentUser, PolicyBaseActionDTO actionInfo)
        {
            var user = await getUserAllowedToAct(currentUser, actionInfo);
            var utcNow = _dateTimeProvider.UtcNow;

            await createLog(actionInfo.PolicyViolationId, PolicyLogTypeEnum.WantToStayGroupOwner, user.Id, actionInfo.Comment, utcNow);
            await _policyEnforcementRepository.CompletePolicyViolationUserTask(actionInfo.TenantId, actionInfo.PolicyViolationId, user.Id, utcNow);
        }

        /// <summary>
        /// The vote is logged with all its details (read back by the violation's timeline and the
        /// vote results report) and the user's own task is done; the policy engine counts the
        /// votes when it processes the violation.
        /// </summary>
        public async Task VoteOrphanedGroupsAndTeams(IPrincipal currentUser, OrphanedPolicyVoteActionDTO actionInfo)
        {
            var user = await getUserAllowedToAct(currentUser, actionInfo);
            var utcNow = _dateTimeProvider.UtcNow;

            await createLog(actionInfo.PolicyViolationId, PolicyLogTypeEnum.Vote, user.Id, actionInfo.ConvertVoteToJson(), utcNow);
            await _policyEnforcementRepository.CompletePolicyViolationUserTask(actionInfo.TenantId, actionInfo.PolicyViolationId, user.Id, utcNow);
        }

        /// <summary>
        /// Only a user with a task for the violation, or with global write access, may act on it.
        /// </summary>
        private async Task<UserDto> getUserAllowedToAct(IPrincipal currentUser, PolicyBaseActionDTO actionInfo)
        {
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(currentUser);
            var user = securityContext.GetUser(actionInfo.TenantId);

            var userTaskId = await _policyEnforcementRepository.GetUserTaskForPolicyViolation(actionInfo.PolicyViolationId, user.Id);
            if (userTaskId == null && !securityContext.GetBasePermissions(actionInfo.TenantId).HasGlobalWriteAccess)
            {
                throw new PolicyViolationForbiddenException(actionInfo.PolicyViolationId, user.Name);
            }

            return user;
        }

        private async Task completePolicyViolation(int tenantId, UserDto user, PolicyViolationInfo policyViolation, string comment, bool checkIfPolicyIsCompliant)
        {
            var policyManager = _policyManagerFactory.CreatePolicyManager(tenantId, policyViolation);
            IEnumerable<EmailRequestDTO> emails = await policyManager.CompletePolicyViolation(user.Id, policyViolation, comment, checkIfPolicyIsCompliant);

            var emailsToSend = emails.ToList();
            if (emailsToSend.Any())
            {
                await _emailSenderFactory.CreateDatabaseEmailSender(tenantId).SendEmailsAsync(emailsToSend);
            }
        }

        private Task createLog(int policyViolationId, PolicyLogTypeEnum logType, int userId, string infoJson, System.DateTime createdOn)
        {
            return _policyEnforcementRepository.CreatePolicyViolationActionLog(new NewPolicyViolationActionLogInfo
            {
                PolicyViolationId = policyViolationId,
                LogType = logType,
                PrincipalId = userId,
                InfoJson = infoJson,
                CreatedOn = createdOn
            });
        }
    }
}
