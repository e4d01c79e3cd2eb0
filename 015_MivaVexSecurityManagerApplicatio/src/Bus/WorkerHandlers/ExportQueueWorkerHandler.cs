/*
 * Forwards each finished export return command to the static report export notifier; the handler
 * has no state and no constructor dependencies.
 */
using MivaVex.SecurityManager.ExportQueueWorker.Bus;
using MivaVex.SecurityManager.Application.SignalR.Notifiers;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Application.Bus.WorkerHandlers
{
    public class ExportQueueWorkerHandler : ICommandBusHandler<ExportQueueReturnCommand>
    {
        public async Task Handle(ExportQueueReturnCommand command)
        {
            // The static notifier is called directly, so this handler needs nothing injected.
            ReportExportNotifier.NotifyReportExportFinished(command);
        }

        public int GetMessagePriority()
        {
            return 0;
        }
    }
}
