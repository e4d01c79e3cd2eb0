using Microsoft.AspNet.SignalR;
using MivaVex.SecurityManager.Application.SignalR.Hubs;
using MivaVex.SecurityManager.ExportQueueWorker.Bus;

namespace MivaVex.SecurityManager.Application.SignalR.Notifiers
{
    /// <summary>
    /// Tells the user who asked for an export that it is ready. ReportExportHub puts each connection
    /// in the group named by its UserId, so only that user's connections hear of it.
    /// </summary>
    public class ReportExportNotifier
    {
        public static void NotifyReportExportFinished(ExportQueueReturnCommand command)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<ReportExportHub>();

            hubContext.Clients.Group(command.RequestedById.ToString()).reportExportFinished(command);
        }
    }
}
