/*
 * Applies the shared group-owners policy flow with an upper limit only, taking the bound from
 * NumberOfOwners in the options and leaving the minimum null. Every constructor argument goes
 * straight to BaseMinMaxOwnersPolicyManager and the class keeps no state of its own; apart from
 * which bound it reports, only its policy type separates it from MinGroupOwnersPolicyManager,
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

    public class MaxGroupOwnersPolicyManager : BaseMinMaxOwnersPolicyManager
    {
        public MaxGroupOwnersPolicyManager(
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
        /// NumberOfOwners becomes the maximum; options with 5 give (null, 5).
        /// </summary>
        protected override (int? MinOwners, int? MaxOwners) getOwnersCountsFromOptions()
        {
            return (MinOwners: null, MaxOwners: _policyOptions.NumberOfOwners);
        }

        /// <summary>
        /// Reported as MaxGroupOwners although the options type is shared with the minimum variant.
        /// </summary>
        public override PolicyTypeEnum PolicyType => PolicyTypeEnum.MaxGroupOwners;
    }
}
