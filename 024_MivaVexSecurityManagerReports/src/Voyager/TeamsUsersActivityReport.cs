/*
 * Declares a chart report of Teams message counts per user. Its mapVoyagerResults hands back the
 * TeamsUserMessageCountsViewModel sequence it receives, so the report shows the rows exactly as
 * the inherited loading produced them.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(ReportTypeEnum.TeamsUsersActivity, "Microsoft Teams Activity - Users", "")]
    public class TeamsUsersActivityReport : TeamsMessagesBaseReport<TeamsUserMessageCountsViewModel, IEnumerable<TeamsUserMessageCountsViewModel>>
    {
        public TeamsUsersActivityReport(IVoyagerServiceClientFactory voyagerServiceClientFactory, IPrincipalService principalService, ITenantRepository tenantRepository)
        : base(voyagerServiceClientFactory, principalService, tenantRepository)
        {
            // Set in the constructor, before any load, so the report is rendered with the chart
            // control.
            ReportSettings.ControlType = ReportControlTypeEnum.ChartReport;
        }

        protected override IEnumerable<TeamsUserMessageCountsViewModel> mapVoyagerResults(IEnumerable<TeamsUserMessageCountsViewModel> data)
        {
            // Returns the same sequence object with no copy, filter or reordering, so empty input
            // gives an empty report.
            return data;
        }
    }
}
