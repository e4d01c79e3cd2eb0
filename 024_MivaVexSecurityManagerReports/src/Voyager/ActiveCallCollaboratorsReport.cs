/*
 * A variant of the active collaborators report that fixes the collaboration type to calls.
 * Loading, grouping by user and building the rows all come from the base class, which receives the
 * same services.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Active collaborators counted by meetings only: a pair counts when the two users shared at
    /// least one call.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.ActiveCallCollaborators, "Active Meeting Collaborators", "",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.TeamsCollaboration })]
    public class ActiveCallCollaboratorsReport : ActiveCollaboratorsReport
    {
        // Only forwards the dependencies; the base constructor already sets the tree list control
        // type.
        public ActiveCallCollaboratorsReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            IVoyagerReportMultiplexingService voyagerReportMultiplexingService,
            ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository,
            IMapper mapper)
            : base(voyagerServiceClientFactory, voyagerReportMultiplexingService, tenantRepository, principalRepository, mapper)
        {
        }

        // Passed as the filter to the collaboration data load, and it makes createRow leave
        // ChatMessages null, so only the Calls column has values.
        protected override UserCollaborationTypeFilterEnum? CollaborationType => UserCollaborationTypeFilterEnum.Calls;
    }
}
