using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Active licensed users over time: one point per day that any service reports, with each
    /// service's count (0 where a service has none for that day).
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.AdoptionUsers, "Usage", "",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.FeatureAdoption })]
    public class AdoptionUsageReport : AdoptionReportBase<AdoptionUsageViewModel, IEnumerable<AdoptionUsageViewModel>>
    {
        public AdoptionUsageReport(IVoyagerServiceClientFactory voyagerServiceClientFactory, ILicensesRepository licensesRepository, IPrincipalRepository principalRepository, ITenantRepository tenantRepository)
            : base(voyagerServiceClientFactory, licensesRepository, principalRepository, tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Chart;
        }

        protected override async Task<IEnumerable<AdoptionUsageViewModel>> loadDataInternal()
        {
            var data = await loadAdoptionData();

            var sharePoint = countsByDay(data.SharePointUsageData);
            var teamsChat = countsByDay(data.TeamsUsageData);
            var teamsCalls = countsByDay(data.TeamsCallsUsageData);

            // The union of all three services' days means a day reported by any one service gets a
            // point, with 0 for the others. For example, SharePoint on days D1 and D2 and chat on
            // D2 only give D1 (sp, 0, 0) and D2 (sp, chat, 0).
            return sharePoint.Keys.Union(teamsChat.Keys).Union(teamsCalls.Keys)
                .OrderBy(x => x)
                .Select(day => new AdoptionUsageViewModel
                {
                    Date = day,
                    SharePoint = sharePoint.TryGetValue(day, out var sp) ? sp : 0,
                    TeamsChat = teamsChat.TryGetValue(day, out var chat) ? chat : 0,
                    TeamsCalls = teamsCalls.TryGetValue(day, out var calls) ? calls : 0
                })
                .ToList();
        }

        /// <summary>
        /// Counts keyed by the day of each time stamp; counts of the same day are added.
        /// </summary>
        private static Dictionary<DateTime, int> countsByDay(ServiceUsageData usage)
        {
            // Time stamps are cut to their date, so 08:00 with 3 and 17:00 with 2 on one day give
            // a single entry of 5. Null usage or a null map gives an empty dictionary.
            return (usage?.UserCountOverTime ?? new Dictionary<DateTime, int>())
                .GroupBy(x => x.Key.Date)
                .ToDictionary(x => x.Key, x => x.Sum(y => y.Value));
        }
    }
}
