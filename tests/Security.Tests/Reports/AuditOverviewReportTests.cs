/*
 * Drives AuditOverviewReport.LoadReportData with mocks for the audit service, the tenant
 * repository and the security context, plus a real Filters object. The filters choose tenant 7, a
 * one-month date range and a given audit actions option. load() captures the
 * AuditOverviewQueryableProperties the report hands to GetAuditReportData, so a test can check
 * both the rows shown and the query sent. One test also adds an entry to the process-wide
 * ManagementConfigurationCache singleton and removes it again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Filters.Enums;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Reports.Audit;
using Moq;
using Unity;
using Xunit;

namespace Security.Tests.Reports
{
    public class AuditOverviewReportTests
    {
        /// <summary>
        /// Returns the loaded report and the captured query; sent stays null if the report never
        /// calls GetAuditReportData.
        /// </summary>
        private static async Task<(AuditOverviewReport, AuditOverviewQueryableProperties)> load(AuditActionsFilterEnum actions)
        {
            AuditOverviewQueryableProperties sent = null;
            var audit = new Mock<IAuditService>();
            // A limit of 100 is well above the single row returned, so no row cap affects the
            // result.
            audit.SetupGet(a => a.MaxRowsInReport).Returns(100);
            // The callback keeps only the query argument and ignores the token, row count, flag
            // and field selector. Whatever query arrives, one row with Operation "UserLoggedIn"
            // comes back.
            audit.Setup(a => a.GetAuditReportData(It.IsAny<AuditOverviewQueryableProperties>(), It.IsAny<CancellationToken>(), It.IsAny<int?>(), It.IsAny<bool>(), It.IsAny<FieldSelectorTypeEnum>()))
                .Callback<AuditOverviewQueryableProperties, CancellationToken, int?, bool, FieldSelectorTypeEnum>((q, _, __, ___, ____) => sent = q)
                .Returns(new List<AuditData> { new AuditData { Operation = "UserLoggedIn" } });
            var tenants = new Mock<ITenantRepository>();
            // This (true, no date) result for tenant 7 is the case the first test calls collection
            // on.
            tenants.Setup(t => t.GetTenantAuditCollectionInfo(7)).ReturnsAsync(Tuple.Create(true, (DateTime?)null));
            var filters = new Filters(null, null, new Dictionary<Guid, FilterSelection>(), null, CancellationToken.None);
            filters.AddFilterValue(BuiltinFilters.TenantsFilter, new FilterValue<int>(7));
            filters.AddFilterValue(BuiltinFilters.DateFilter, new FilterValue<DateFilterDTO>(new DateFilterDTO { From = new DateTime(2026, 1, 1), To = new DateTime(2026, 1, 31) }));
            filters.AddFilterValue(BuiltinFilters.AuditActionsFilter, new FilterValue<AuditActionsFilterDTO>(new AuditActionsFilterDTO { SelectedOption = actions }));
            var security = new Mock<IPointSecurityContext>();
            // Permissions are set up only for tenant 7, the tenant chosen in the filters.
            security.Setup(s => s.GetBasePermissions(7)).Returns(new PointUserPermissionsBase { PointRolePermissions = PointRBSBasePermissionsEnum.GlobalRead });
            var report = new AuditOverviewReport(tenants.Object, audit.Object, AutoMapperConfig.ConfigureMapper());

            await report.LoadReportData(filters, security.Object, CancellationToken.None);
            return (report, sent);
        }

        /// <summary>
        /// With audit collection on, the report queries the audit log and shows its rows.
        /// </summary>
        [Fact]
        public async Task LoadReportData_ShowsTheAuditRowsWhenCollectionIsOn()
        {
            var (report, _) = await load(AuditActionsFilterEnum.None);

            // Single fails if the row is dropped or duplicated on its way to the grid view models.
            var row = Assert.Single((IEnumerable<AuditOverviewGridViewModel>)report.GetGeneratedReportData());
            Assert.Equal("UserLoggedIn", row.Operation);
        }

        /// <summary>
        /// All operations puts no operation filter on the query, so logons are not left out.
        /// </summary>
        [Fact]
        public async Task LoadReportData_FiltersNoOperationWhenAllOperationsIsSelected()
        {
            ManagementConfigurationCache.RegisterUnityContainer(new UnityContainer().RegisterInstance<IGlobalOptionsService>(new GlobalOptionsService(null, null)));
            var operations = ManagementConfigurationCache.Instance.OperationConfigurationDictionary;
            // A SpecialEvent operation is added so that, if selecting All were turned into an
            // explicit list of operations, the query would carry one; the assertion expects none.
            operations["SiteCreated"] = new ManagementConfigurationOperation { Name = "SiteCreated", OperationType = ManagementConfigurationOperationTypeEnum.SpecialEvent };

            var (_, sent) = await load(AuditActionsFilterEnum.All);
            // The entry is removed before asserting, because the dictionary belongs to the shared
            // singleton and would otherwise carry over into other tests.
            operations.Remove("SiteCreated");

            // If the report never queried, sent is null and this line throws, which also fails the
            // test.
            Assert.Null(sent.Operation);
        }
    }
}
