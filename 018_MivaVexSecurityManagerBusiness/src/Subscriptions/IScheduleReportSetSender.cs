/*
 * Sends one subscription's exported report sets, passed together as a list, in a single
 * asynchronous operation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;

namespace MivaVex.SecurityManager.Business.Subscriptions
{
    public interface IScheduleReportSetSender
    {
        Task SendReportSetAsync(
            SubscriptionInfo subscription,
            List<ExportedReportSetDTO> exportedScheduleReports);
    }
}
