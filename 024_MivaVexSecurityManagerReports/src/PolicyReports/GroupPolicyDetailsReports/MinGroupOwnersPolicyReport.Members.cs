/*
 * Builds two views of the same membership data for the minimum group owners report. The grid rows
 * are the members who are not owners, and the additional data lists the current owners in the same
 * view model shape. Both methods filter the memberData sequence they are given.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Models.AdditionalDataModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;

namespace MivaVex.SecurityManager.Reports.PolicyReports.GroupPolicyDetailsReports
{
    public partial class MinGroupOwnersPolicyReport
    {
        /// <summary>
        /// The group's members that are not owners, one row each, for choosing new owners.
        /// </summary>
        protected override IEnumerable<MinGroupOwnersPolicyGridViewModel> filterAndMapViewModel(IEnumerable<UnifiedGroupMembershipInfo> memberData)
        {
            // A membership flagged both member and owner is excluded, so the grid never offers an
            // existing owner.
            return memberData.Where(x => x.IsMember && !x.IsOwner).Select(x => _mapper.Map<MinGroupOwnersPolicyGridViewModel>(x)).ToList();
        }

        /// <summary>
        /// The owners the group has now.
        /// </summary>
        protected override object loadAdditionalData(IEnumerable<UnifiedGroupMembershipInfo> memberData)
        {
            return new MinGroupOwnersPolicyAdditionalData
            {
                CurrentOwners = memberData.Where(x => x.IsOwner).Select(x =>
                {
                    // Each owner is mapped like a grid row and then marked IsOwner = true
                    // explicitly, so the flag is set regardless of what the mapping gives.
                    var owner = _mapper.Map<MinGroupOwnersPolicyGridViewModel>(x);
                    owner.IsOwner = true;
                    return owner;
                }).ToList()
            };
        }
    }
}
