/*
 * Picks the grid rows for the maximum group owners report: only memberships flagged IsOwner become
 * rows, each mapped by the report's mapper.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;

namespace MivaVex.SecurityManager.Reports.PolicyReports.GroupPolicyDetailsReports
{
    public partial class MaxGroupOwnersPolicyReport
    {
        /// <summary>
        /// The group's owners, one row each, for choosing whom to remove.
        /// </summary>
        protected override IEnumerable<MaxGroupOwnersPolicyGridViewModel> filterAndMapViewModel(IEnumerable<UnifiedGroupMembershipInfo> memberData)
        {
            // ToList runs the filter and mapping once, so enumerating the result again does not
            // repeat them.
            return memberData.Where(x => x.IsOwner).Select(x => _mapper.Map<MaxGroupOwnersPolicyGridViewModel>(x)).ToList();
        }
    }
}
