/*
 * Meeting interactions report. All loading and graph building sit in
 * UserCollaborationNetworkGraphReportBase, and this class only chooses which figure from
 * UserCollaborationStats counts as collaboration.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.Point.Voyager;
using AutoMapper;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.PdfReportData.OverviewTabs.TeamsCollaborationNetworks;
using collabNetworks = MivaVex.SecurityManager.Base.Reports.PdfReportData.OverviewTabs.TeamsCollaborationNetworks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Tagged for both Teams collaboration and feature adoption; its description comes from a
    /// resource key rather than literal text.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.UserCallCollaboration, "Meeting Interactions", "$Resources:Business,Reports.ReportDescription.MeetingInteractionsDetailsDescription",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.TeamsCollaboration, ReportTagEnum.FeatureAdoption })]
    public class UserCallCollaborationReport : UserCollaborationNetworkGraphReportBase
    {
        public UserCallCollaborationReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            IVoyagerReportMultiplexingService voyagerReportMultiplexingService,
            ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository,
            IMapper mapper)
            : base(voyagerServiceClientFactory, voyagerReportMultiplexingService, tenantRepository, principalRepository, mapper)
        {
        }

        // Uses TotalCallsParticipatedIn as the collaboration figure, so no other value in stats
        // affects what this report counts.
        protected override int getCollaborationCount(UserCollaborationStats stats)
        {
            return stats.TotalCallsParticipatedIn;
        }
    }
}
