/*
 * Registers the group-owners list for the maximum-owners policy. It reuses the base class's access
 * check and membership load, with MaxGroupOwnersPolicyGridViewModel as the row type.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.PolicyReports.GroupPolicyDetailsReports
{
    [ReportDescriptor(ReportTypeEnum.OrphanedTeamsGroups_PolicyMaxOwners, "Group Owners")]
    public partial class MaxGroupOwnersPolicyReport : GroupOwnersPolicyBaseReport<MaxGroupOwnersPolicyGridViewModel>
    {
        /// <summary>
        /// Passes every dependency straight to the base, which does the access check and the
        /// membership load.
        /// </summary>
        public MaxGroupOwnersPolicyReport(ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IPolicyEnforcementRepository policyEnforcementRepository, IMapper mapper) : base(tenantRepository, unifiedGroupsRepository, policyEnforcementRepository, mapper)
        {
        }
    }
}
