/*
 * Re-checks and updates the stored license, then publishes a ResetLicenseCommand to the
 * application sync queue. It blocks until the publish finishes, so Execute returns only after both
 * steps are done.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Business.Bus;
using MivaVex.SecurityManager.Business.Bus.Commands;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class LicenseStatusRefreshJob : IJob
    {
        private readonly ILicensingService _licensingService;
        private readonly ICommandBus _bus;

        public LicenseStatusRefreshJob(ILicensingService licensingService,
                                       ICommandBus bus)
        {
            _licensingService = licensingService;
            _bus = bus;
        }

        public void Execute()
        {
            _licensingService.CheckAndUpdateExistingLicense();

            // This runs only after CheckAndUpdateExistingLicense returns; if that call throws, no
            // command is published.
            _bus.Publish(new ResetLicenseCommand(), ServiceBusQueueNames.ApplicationSyncQueueName, 0)
                .GetAwaiter()
                .GetResult();
        }
    }
}
