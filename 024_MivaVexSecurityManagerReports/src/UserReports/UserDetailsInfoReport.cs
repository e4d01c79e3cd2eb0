/*
 * Produces a one-row list that describes a single principal: its details, the users it manages and
 * its roles. The principal id comes from the principals filter, and the security trimming flag is
 * passed along with that lookup; the flag defaults to false and is protected, so derived reports
 * can change it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.UserReports
{
    [ReportDescriptor(ReportTypeEnum.UserDetailsInfo, "User Details Info")]
    public class UserDetailsInfoReport : ReportBase<UserDetailsGridViewModel, IEnumerable<UserDetailsGridViewModel>>
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly IMapper _mapper;
        protected bool _isUserSecurityTrimmingDisabled;

        public UserDetailsInfoReport(ITenantRepository tenantRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(tenantRepository)
        {
            _principalRepository = principalRepository;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.ListLike;
            registerFilter(Business.Filters.BuiltinFilters.TenantsFilter);
            registerFilter(Business.Filters.BuiltinFilters.PrincipalsFilter);
        }

        protected override async Task<IEnumerable<UserDetailsGridViewModel>> loadDataInternal()
        {
            // Only the first selected principal is used; with none selected the id is 0.
            var principalId = _currentFilters.GetFilterValue<int>(Business.Filters.BuiltinFilters.PrincipalsFilter, _isUserSecurityTrimmingDisabled).FirstOrDefault();

            var userDetails = _mapper.Map<UserDetailsGridViewModel>(await _principalRepository.GetUserDetailsDataAsync(principalId, _cancellationToken));
            // An empty list, not null, is returned when the mapped details are null, so callers
            // always get a collection.
            if (userDetails == null)
            {
                return new List<UserDetailsGridViewModel>();
            }
            // Managed users and roles are loaded only after the details exist, as two awaited
            // calls in sequence.
            userDetails.ManagerTo = _mapper.Map<List<UserBasicViewModel>>(await _principalRepository.GetUsersManagedByPrincipal(principalId));
            userDetails.Roles = await _principalRepository.GetUserRolesAsync(principalId);

            // The single model is wrapped in a list to match the IEnumerable result type.
            return new List<UserDetailsGridViewModel> { userDetails };
        }
    }
}
