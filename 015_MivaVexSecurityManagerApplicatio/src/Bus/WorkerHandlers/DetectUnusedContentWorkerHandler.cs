/*
 * When an unused-content detection result arrives, this handler clears the settings service cache
 * and reads nothing from the command.
 */
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.UnusedContentWorker.Bus;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Application.Bus.WorkerHandlers
{
    public class DetectUnusedContentWorkerHandler : ICommandBusHandler<DetectUnusedContentReturnCommand>
    {
        private readonly ISettingsService _settingsService;

        public DetectUnusedContentWorkerHandler(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        /// <summary>
        /// The method is async but never awaits, so the cache clear runs synchronously and the task
        /// it returns has already completed.
        /// </summary>
        public async Task Handle(DetectUnusedContentReturnCommand command)
        {
            _settingsService.ClearCache();
        }

        public int GetMessagePriority()
        {
            return 0;
        }
    }
}
