/*
 * Builds the awaiting-response lifecycle report from governance entries for inactive content whose
 * task is not yet complete, and reuses the base class for loading and grouping. The base class
 * keeps the entries that getFilterPredicate accepts and builds one row per database and request
 * date. It then calls addAdditionalProps on each row, and calls getAdditionalData once over all
 * rows to count those needing attention.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Models.GridViewModels.LifecycleManagement;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Reports.LifecycleManagement.Governance
{
    [ReportSecurity(PointRBSBasePermissionsEnum.Reports_Lifecycle)]
    [ReportDescriptor(ReportTypeEnum.AwaitingResponse, "Awaiting Response", "", new ReportTagEnum[] { })]
    public class AwaitingResponseReport : GovernanceInactiveContentBase<AwaitingResponseGridViewModel, AwaitingResponseGridViewModelAdditionalData>
    {
        public AwaitingResponseReport(ITenantRepository tenantRepository, ITaskRepository taskRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(tenantRepository, taskRepository, principalRepository, mapper)
        {
        }

        // The base class calls this once per row, after the shared fields, status and owners are
        // set, so the actions are built from a fully filled row.
        protected override void addAdditionalProps(AwaitingResponseGridViewModel model,
            InactiveSiteContentGovernanceInfo firstValue)
        {
            model.Actions = ActionsHelper.GetActions(model, ReportTypeEnum.AwaitingResponse);
        }

        // Keeps every entry whose task status is anything other than Complete. The history report
        // keeps exactly the Complete ones, so the two reports split the entries with no overlap.
        protected override bool getFilterPredicate(InactiveSiteContentGovernanceInfo info) =>
            info.Status != TaskStatusEnum.Complete;

        // Counts rows whose status is Overdue or Orphaned, meaning anything but Active; for
        // example three rows with Active, Overdue, Orphaned give a count of 2. No rows give 0.
        protected override AwaitingResponseGridViewModelAdditionalData getAdditionalData(IEnumerable<AwaitingResponseGridViewModel> rows)
        {
            var retObj = new AwaitingResponseGridViewModelAdditionalData();

            foreach (AwaitingResponseGridViewModel row in rows)
            {
                if(row.AwaitingResponseStatus != AwaitingResponseStatusEnum.Active)
                   retObj.RequireAttentionCount++;
            }

            return retObj;
        }
    }
}
