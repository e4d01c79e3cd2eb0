/*
 * Batches SharePoint site return commands before sending them to the sites notifier. Manually
 * triggered commands are pushed one by one straight away. All others collect in a static list,
 * which is flushed as one batch when it holds more than 50 commands or when a one-shot timer fires
 * about every 10 seconds. Configure creates both the list and the timer, so it must run before any
 * command is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using MivaVex.SecurityManager.Application.SignalR.Notifiers;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SharePointWorker.Bus;

namespace MivaVex.SecurityManager.Application.Bus.WorkerHandlers
{
    public class SharePointWorkerHandler : ICommandBusHandler<CollectSharePointSiteReturnCommand>
    {
        private const int Timeout = 10;
        private const int Limit = 50;
        private static Timer _timer;
        /// <summary>
        /// Unlike the group handler, this list is created in Configure, not at declaration; it
        /// stays null until then, and locking on null throws.
        /// </summary>
        private static List<CollectSharePointSiteReturnCommand> _returnCommands;
        public static void Configure()
        {
            _returnCommands = new List<CollectSharePointSiteReturnCommand>();

            // The timer fires once per start and is restarted in finally, so timer flushes never
            // overlap one another; the lock still serializes them against flushes from Handle.
            _timer = new Timer { AutoReset = false };
            _timer.Elapsed += _timer_Elapsed;
            ScheduleNextRuntime(Timeout);
        }
        private static void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                //Start process here. Execute functionality.
                flushCommands();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                // The timer is rescheduled even when a flush fails, so one exception does not stop
                // the periodic flushing.
                ScheduleNextRuntime(Timeout);
            }
        }
        public static void ScheduleNextRuntime(int secondsDelay)
        {
            // For example, a delay of 10 seconds becomes an interval of 10000 ms.
            _timer.Interval = secondsDelay * 1000;
            _timer.Start();
        }
        public async Task Handle(CollectSharePointSiteReturnCommand command)
        {
            // Manual syncs bypass the batch so the site's result is shown at once.
            if (command.IsManualTriggered)
            {
                SitesNotifier.UpdateSiteSyncMetaData(command);
                return;
            }
            int count;
            lock (_returnCommands)
            {
                _returnCommands.Add(command);
                count = _returnCommands.Count;
            }
            // The flush starts on the 51st command; a count of exactly 50 waits for the timer.
            if (count > Limit)
            {
                flushCommands();
            }
        }
        private static void flushCommands()
        {
            lock (_returnCommands)
            {
                if (!_returnCommands.Any())
                {
                    return;
                }

                // The list is cleared only after the notifier returns; if the notifier throws, the
                // queued commands are kept for the next flush.
                SitesNotifier.UpdateSiteSyncMetaDataBatch(_returnCommands);
                _returnCommands.Clear();
            }
        }
        public int GetMessagePriority()
        {
            return 0;
        }
    }
}
