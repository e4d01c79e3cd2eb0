/*
 * Builds the Provisioning Templates report rows for the tenant chosen in the filters. It first
 * makes sure approvals and provisioning are initialized for that tenant and the current user. Then
 * it queries every resource template and projects each one into a grid row with its available
 * actions.
 */
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetAllResourceTemplates;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Constants.ManagedProperties;
using MivaVex.SecurityManager.Base.DTO.AccessRequest;
using MivaVex.SecurityManager.Base.DTO.HelperModels;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Model.Tenant;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SearchCriteria;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Provisioning;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Provisioning
{
    /// <summary>
    /// Access needs the ViewResourceProvisionTemplates permission; the descriptor registers the
    /// report as ReportTypeEnum.ProvisioningTemplates with no description or tags.
    /// </summary>
    [ReportSecurity(PointRBSBasePermissionsEnum.ViewResourceProvisionTemplates)]
    [ReportDescriptor(ReportTypeEnum.ProvisioningTemplates, "Provisioning Templates", "", new ReportTagEnum[] { })]
    public class ProvisioningTemplatesReport : ReportBase<ProvisioningTemplatesGridViewModel, IEnumerable<ProvisioningTemplatesGridViewModel>>
    {
        private readonly IProvisioningModule _provisioningModule;
        private readonly IApprovalsAndProvisioningInitializer _approvalsAndProvisioningInitializer;

        // The module runs the template query, and the initializer prepares approvals and
        // provisioning before that query is made.
        public ProvisioningTemplatesReport(ITenantRepository tenantRepository, IProvisioningModule provisioningModule, IApprovalsAndProvisioningInitializer approvalsAndProvisioningInitializer) : base(tenantRepository)
        {
            _provisioningModule = provisioningModule;
            _approvalsAndProvisioningInitializer = approvalsAndProvisioningInitializer;
            ReportSettings.ControlType = ReportControlTypeEnum.Dropdown;
        }

        protected override async Task<IEnumerable<ProvisioningTemplatesGridViewModel>> loadDataInternal()
        {
            // The first selected tenant is used; with none selected FirstOrDefault gives 0.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var user = _securityContext.GetUser(tenantId);

            // Initialization is awaited before the template query, so templates are read only
            // after setup for this tenant and user has finished; the user's Guid is read through
            // .Value.
            await _approvalsAndProvisioningInitializer.EnsureInitialization(tenantId, user.Id, user.Guid.Value);

            var _templates = await _provisioningModule.ExecuteQuery(new GetAllResourceTemplatesQuery(tenantId));

            // Rows are projected lazily. The resource type is a direct numeric cast between the
            // two enums, so an unmatched value passes through as a plain number instead of
            // throwing. ActionsHelper supplies the per-row actions for this report type.
            return _templates.Select(x => new ProvisioningTemplatesGridViewModel
            {
                    DatabaseId = x.Id,
                    Name = x.Name,
                    ResourceType = (ResourceTypeEnum)x.ResourceProvisionType,
                    AppliedToCount = x.AppliedToCount,
                    CreatedBy = x.CreatedBy,
                    CreatedByPrincipalId = x.CreatedByPrincipalId,
                    CreatedOn = x.CreatedOn,
                    Actions = ActionsHelper.GetActions(x, ReportTypeEnum.ProvisioningTemplates)
            });
        }
    }
}
