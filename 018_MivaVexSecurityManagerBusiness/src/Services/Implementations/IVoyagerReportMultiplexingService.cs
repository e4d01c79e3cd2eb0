/*
 * Declares Voyager report retrieval with the IVoyagerServiceClient passed per call. It returns
 * single-object activity and a user collaboration overview, each wrapped in a VoyagerReport.
 */
using MivaVex.Point.Voyager;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public interface IVoyagerReportMultiplexingService
    {
        Task<VoyagerReport<SingleObjectActivityReportResult>> GetSingleObjectActivity(IVoyagerServiceClient client, SingleObjectActivityReportParams reportParams);

        Task<VoyagerReport<IEnumerable<UserCollaborationStats>>> GetUserCollaborationOverviewReport(
            IVoyagerServiceClient client,
            UserCollaborationReportParams reportParams);
    }
}
