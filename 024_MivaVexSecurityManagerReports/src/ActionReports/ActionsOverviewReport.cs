/*
 * Builds the actions overview table for one tenant. The constructor sets a table layout and
 * registers the tenants filter. loadDataInternal then reads that filter and the security context
 * from the base class and loads the completed action logs. It fetches their detail records, plus
 * site data for object-scoped logs only. It then flattens everything into one row per detail
 * record, newest execution first.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Actions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Actions;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ActionReports
{
  [ReportDescriptor(ReportTypeEnum.ActionsOverview, "Actions")]
  public class ActionsOverviewReport : ReportBase<ActionOverviewViewModel, IEnumerable<ActionOverviewViewModel>>
  {
    private readonly IActionLogsService _actionLogsService;
    private readonly ITaskRepository _taskRepository;
    private readonly IMapper _mapper;

    public ActionsOverviewReport(ITenantRepository tenantRepository, IActionLogsService iActionLogsService, ITaskRepository taskRepository, IMapper iMapper) : base(tenantRepository)
    {
      _actionLogsService = iActionLogsService;
      _taskRepository = taskRepository;
      _mapper = iMapper;

      ReportSettings.ControlType = ReportControlTypeEnum.Table;

      registerFilter(BuiltinFilters.TenantsFilter);
    }

    protected override async Task<IEnumerable<ActionOverviewViewModel>> loadDataInternal()
    {
      // Only the first selected tenant is used; with none selected the id falls back to 0.
      var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
      var userActionLogs = (await _actionLogsService.GetCompletedActionLogs(tenantId, _securityContext)).ToList();
      var userActionDetails = await _actionLogsService.GetActionLogDetails(userActionLogs.Select(ual => ual.Id));

      // ToDictionary throws if the repository returns two entries with the same ActionId.
      var siteInfos = (await _taskRepository.GetSiteInfosForCompletedPermissionsReviewActions(
        tenantId,
        userActionLogs
          .Where(x => x.Scope == UserActionScopeEnum.Object)
          .Select(x => x.Id)
          ))
          .ToDictionary(x => x.ActionId);

      List<ActionOverviewViewModel> ret = new List<ActionOverviewViewModel>();

      // Rows follow ExecutionStartTime descending, and each log's detail rows stay together in the
      // order its detail list gives.
      foreach (var ul in userActionLogs.OrderByDescending(x => x.ExecutionStartTime))
      {
        // A log with no detail entry yields no row, while a log with three details yields three
        // rows that share the same log fields.
        if (userActionDetails.TryGetValue(ul.Id, out var details))
        {
          foreach (var detail in details)
          {
            // Mapping again for every detail gives each row its own instance, so setting the
            // detail fields below cannot overwrite an earlier row.
            var item = _mapper.Map<UserActionLogDto, ActionOverviewViewModel>(ul);
            // Without a site entry the site fields keep whatever the mapper produced.
            if (siteInfos.TryGetValue(ul.Id, out var siteInfo))
            {
              item.SiteId = siteInfo.SiteId;
              item.SiteName = siteInfo.SiteName;
              item.SiteUrl = siteInfo.SiteUrl;
              item.SiteType = siteInfo.SiteType;
            }
            item.DetailsJson = detail.Details;
            item.DetailsId = detail.Id;
            item.InitialDetailsJson = ul.InitialDetails;
            ret.Add(item);
          }
        }
      }

      return ret;
    }
  }
}
