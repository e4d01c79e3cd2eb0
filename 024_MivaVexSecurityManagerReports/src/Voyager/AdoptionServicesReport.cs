/*
 * A grid of three fixed rows, one each for SharePoint, Teams chat and Teams meetings, each built
 * from the matching usage block of the adoption data. A missing block yields a row from an empty
 * ServiceUsageData. The most active user's username is replaced by a display name when
 * loadAdoptionData recorded that user.
 */
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Adoption per service: SharePoint, Teams chat and Teams meetings, each with its active
    /// licensed users, their percentage and the most active user.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.AdoptionServices, "Services", "",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.FeatureAdoption })]
    public class AdoptionServicesReport : AdoptionReportBase<AdoptionServiceViewModel, IEnumerable<AdoptionServiceViewModel>>
    {
        public AdoptionServicesReport(IVoyagerServiceClientFactory voyagerServiceClientFactory, ILicensesRepository licensesRepository, IPrincipalRepository principalRepository, ITenantRepository tenantRepository)
            : base(voyagerServiceClientFactory, licensesRepository, principalRepository, tenantRepository)
        {
            // A flat grid with one row per service.
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<AdoptionServiceViewModel>> loadDataInternal()
        {
            // Fills _principalInfosByUsername, which createRow reads for display names, so it must
            // finish before any row is built.
            var data = await loadAdoptionData();

            // The returned list always holds exactly these three rows, in this order.
            return new List<AdoptionServiceViewModel>
            {
                createRow("SharePoint", data.SharePointUsageData),
                createRow("Microsoft Teams Chat", data.TeamsUsageData),
                createRow("Microsoft Teams Meeting", data.TeamsCallsUsageData)
            };
        }

        private AdoptionServiceViewModel createRow(string service, ServiceUsageData usage)
        {
            // A null usage block gives the defaults of a new ServiceUsageData instead of a
            // NullReferenceException.
            usage = usage ?? new ServiceUsageData();

            // The most active user is shown by display name when the user is known.
            string mostActiveUser = usage.MostActiveUser;
            // A username that loadAdoptionData did not record, or one whose display name is empty,
            // is shown as the service returned it.
            if (mostActiveUser != null && _principalInfosByUsername.TryGetValue(mostActiveUser, out var user) && !string.IsNullOrEmpty(user.DisplayName))
            {
                mostActiveUser = user.DisplayName;
            }

            // ActiveUserCount is converted to int through toIndex, which rounds any half away from
            // zero, and the percentage is passed on unchanged.
            return new AdoptionServiceViewModel
            {
                Name = service,
                ActiveUserCount = toIndex(usage.ActiveUserCount),
                ActiveUserPercentage = usage.ActiveUserPercentage,
                MostActiveUser = mostActiveUser
            };
        }
    }
}
