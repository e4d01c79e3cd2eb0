/*
 * For each tenant in turn, finds new policy violations and moves existing ones forward, then sends
 * the resulting emails in one call. executeInternal loads the tenant's enabled policies, active
 * violations and ignored resources in parallel. It then runs detection for each enabled policy,
 * excluding resources already in violation or ignored, and processes each active violation. Both
 * steps get a policy manager from the factory for the policy type and options, and collect the
 * email requests it returns into one list per tenant. A failure inside either loop is logged for
 * that policy or violation and does not stop the others.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class PolicyEnforcementJob : IJob
    {
        #region Fields

        private readonly ITenantRepository _tenantRepository;
        private readonly IPolicyManagerFactory _policyManagerFactory;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly IDateTimeProvider _dateTimeProvider;

        #endregion

        #region Ctors

        public PolicyEnforcementJob(ITenantRepository tenantRepository,
            IPolicyManagerFactory policyManagerFactory,
            IPolicyEnforcementRepository policyEnforcementRepository,
            IEmailSenderFactory emailSenderFactory,
            IDateTimeProvider dateTimeProvider)
        {
            _tenantRepository = tenantRepository;
            _policyManagerFactory = policyManagerFactory;
            _policyEnforcementRepository = policyEnforcementRepository;
            _emailSenderFactory = emailSenderFactory;
            _dateTimeProvider = dateTimeProvider;
        }

        #endregion

        #region Public Methods

        public void Execute()
        {
            executeInternal()
                .GetAwaiter()
                .GetResult();
        }

        #endregion

        #region Private methods

        private async Task executeInternal()
        {
            var tenants = await _tenantRepository.GetAll();

            foreach (TenantInfo tenantInfo in tenants)
            {
                List<Base.RepositoryDataTypes.Email.EmailRequestDTO> emailsToSend = new List<Base.RepositoryDataTypes.Email.EmailRequestDTO>();
                // Emails go through a database email sender created for the tenant's DatabaseId;
                // the requests wait in emailsToSend until both loops finish.
                var emailSender = _emailSenderFactory.CreateDatabaseEmailSender(tenantInfo.DatabaseId);

                var enabledPolicyInfosTask = _policyEnforcementRepository.GetAllPolicies(tenantInfo.DatabaseId);
                var activePolicyViolationsTask = _policyEnforcementRepository.GetAllPolicyViolations(tenantInfo.DatabaseId);
                // Ignored resources are looked up as of the provider's current date and come back
                // keyed by policy type, each key holding a list of resource ids.
                var ignoredPolicyViolationsTask = _policyEnforcementRepository.GetIgnoredPolicyResources(tenantInfo.DatabaseId, _dateTimeProvider.Today);

                await Task.WhenAll(enabledPolicyInfosTask, activePolicyViolationsTask, ignoredPolicyViolationsTask);

                var enabledPolicyInfos = enabledPolicyInfosTask.Result;
                var activePolicyViolations = activePolicyViolationsTask.Result.ToList();
                var ignoredPolicyViolationsByPolicyType = ignoredPolicyViolationsTask.Result;
                // Grouping by type lets each policy find its own active violations. A lookup
                // returns an empty sequence for a type with no violations, so it needs no key
                // check, unlike the ignored-resources dictionary.
                var activePolicyViolationsByPolicyType = activePolicyViolations.ToLookup(p => p.Type);

                foreach (PolicyInfo policyInfo in enabledPolicyInfos)
                {
                    try
                    {
                        var currentActivePolicyViolationIds = activePolicyViolationsByPolicyType[policyInfo.Type].Select(p => p.ResourceId);
                        var currentIgnoredPolicyViolationIds = ignoredPolicyViolationsByPolicyType.ContainsKey(policyInfo.Type)
                            ? ignoredPolicyViolationsByPolicyType[policyInfo.Type]
                            : new List<int>();
                        // Resources already in violation or ignored are passed as exclusions so
                        // detection does not report them again; for example, active ids {3, 5} and
                        // ignored ids {5, 8} give {3, 5, 8}.
                        var resourceIdsToExcludePolicyViolation = new HashSet<int>(currentActivePolicyViolationIds.Union(currentIgnoredPolicyViolationIds));
                        var policyManager = _policyManagerFactory.CreatePolicyManager(tenantInfo, policyInfo.Type, policyInfo.Options);

                        // The policy's site ids are copied into a new set before being passed to
                        // detection.
                        emailsToSend.AddRange(await policyManager.DetectNewPolicyViolations(new HashSet<int>(policyInfo.SiteIds), resourceIdsToExcludePolicyViolation));
                    }
                    catch (System.Exception ex)
                    {
                        LogManager.WriteException(ex, "Error while detecting policy violations");
                    }
                }

                // Every active violation is processed, not only those whose policy is in the
                // enabled list, and each uses the options stored with the violation.
                foreach (var policyViolationInfo in activePolicyViolations)
                {
                    try
                    {
                        var policyManager = _policyManagerFactory.CreatePolicyManager(tenantInfo, policyViolationInfo.Type, policyViolationInfo.PolicyOptions);

                        emailsToSend.AddRange(await policyManager.ProcessPolicyViolation(policyViolationInfo));
                    }
                    catch (System.Exception ex)
                    {
                        LogManager.WriteException(ex, "Error while processing policy violations");
                    }
                }

                // Emails are sent once per tenant after both loops; a send failure is logged and
                // later tenants are still processed, while an exception loading a tenant's data
                // ends the run for the remaining tenants.
                try
                {
                    await emailSender.SendEmailsAsync(emailsToSend);
                }
                catch (System.Exception ex)
                {
                    LogManager.WriteException(ex, $"Policy Enforcement Job failed to send emails for tenant DatabaseId: {tenantInfo.DatabaseId}.");
                }
            }
        }

        #endregion
    }
}
