/*
 * Applies the shared group-owners policy flow with a lower limit only, taking the bound from
 * NumberOfOwners in the options and leaving the maximum null. Every constructor argument goes
 * straight to BaseMinMaxOwnersPolicyManager and the class keeps no state of its own; apart from
 * which bound it reports, only its policy type separates it from MaxGroupOwnersPolicyManager,
 * which has the same constructor and options type.
 */
namespace MivaVex.SecurityManager.Business.Policies.Managers
{
    using MivaVex.SecurityManager.Base;
    using MivaVex.SecurityManager.Base.Enums.Policies;
    using MivaVex.SecurityManager.Base.Interfaces.Repositories;
    using MivaVex.SecurityManager.Base.Policies;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes;
    using MivaVex.SecurityManager.Business.Email.Templates.Policies;
    using MivaVex.SecurityManager.Business.Policies.Actions;
    using MivaVex.SecurityManager.Business.Policies.Interfaces;
    using MivaVex.SecurityManager.Business.Services.Contracts;

    public class MinGroupOwnersPolicyManager : BaseMinMaxOwnersPolicyManager
    {
        public MinGroupOwnersPolicyManager(
            TenantInfo tenantInfo,
            GroupOwnersPolicyOptions policyOptions,
            IPolicyEnforcementRepository policyEnforcementRepository,
            IPrincipalRepository principalRepository,
            ISitesRepository sitesRepository,
            IPolicyActionManagerFactory policyActionManagerFactory,
            IDateTimeProvider dateTimeProvider,
            IPolicyResolversService policyResolversService,
            ISettingsService settingsService)
            : base(tenantInfo, policyOptions, policyEnforcementRepository, principalRepository, sitesRepository, policyActionManagerFactory, dateTimeProvider, policyResolversService, settingsService)
        {
        }

        /// <summary>
        /// NumberOfOwners becomes the minimum; options with 2 give (2, null).
        /// </summary>
        protected override (int? MinOwners, int? MaxOwners) getOwnersCountsFromOptions()
        {
            return (MinOwners: _policyOptions.NumberOfOwners, MaxOwners: null);
        }

        /// <summary>
        /// Reported as MinGroupOwners although the options type is shared with the maximum variant.
        /// </summary>
        public override PolicyTypeEnum PolicyType => PolicyTypeEnum.MinGroupOwners;
    }
}
