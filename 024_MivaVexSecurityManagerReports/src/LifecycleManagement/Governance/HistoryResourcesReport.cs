/*
 * Builds the history lifecycle report from governance entries whose task is Complete, and reuses
 * the base class for loading and grouping. For each grouped row it copies the completion action,
 * time and comment, and the completing principal, from the group's first entry. It returns no
 * summary data.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Models.GridViewModels.LifecycleManagement;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Reports.LifecycleManagement.Governance
{
    [ReportSecurity(PointRBSBasePermissionsEnum.Reports_Lifecycle)]
    [ReportDescriptor(ReportTypeEnum.HistoryResources, "History Resources", "", new ReportTagEnum[] { })]
    public class HistoryResourcesReport : GovernanceInactiveContentBase<HistoryGridViewModel, object>
    {
        public HistoryResourcesReport(ITenantRepository tenantRepository, ITaskRepository taskRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(tenantRepository, taskRepository, principalRepository, mapper)
        {
        }
        
        // Completion details come only from the group's first entry. CompletedBy is looked up in
        // _allPrincipalInfos, which the base class filled with completer ids before calling this
        // method.
        protected override void addAdditionalProps(HistoryGridViewModel model,
            InactiveSiteContentGovernanceInfo firstValue)
        {
            // Reads CompletedAction, CompletedOn and CompletedBy as set values, since the filter
            // admits only Complete entries.
            model.CompleteAction = firstValue.CompletedAction.Value;
            model.CompletedOn = (DateTime)firstValue.CompletedOn;
            model.CompletedBy = _mapper.Map<PrincipalInfo, UserBasicViewModel>(_allPrincipalInfos[(int)firstValue.CompletedBy]);
            model.Comment = firstValue.Comment;

            // Actions are built after the completion fields are set, so they see the whole row.
            model.Actions = ActionsHelper.GetActions(model, ReportTypeEnum.HistoryResources);
        }

        // This report has no summary, so the additional-data type is object and the value is null.
        protected override object getAdditionalData(IEnumerable<HistoryGridViewModel> rows) => null;

        // Keeps only entries whose task status is Complete.
        protected override bool getFilterPredicate(InactiveSiteContentGovernanceInfo info) =>
            info.Status == TaskStatusEnum.Complete;
    }
}
