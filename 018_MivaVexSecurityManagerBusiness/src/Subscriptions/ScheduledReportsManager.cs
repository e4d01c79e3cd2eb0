/*
 * Runs user-triggered actions on scheduled reports and subscriptions and reports their progress
 * through an IProgressNotifier. Start, pause and delete all go through executeAction. It announces
 * the job with the item count and calls the matching service method with the whole request and the
 * injected security context. It then posts one message listing the item names and finishes as
 * Success. SendSubscriptionNow first asks the service whether scheduled reports may run, then
 * generates and sends each subscription one after another. EditSubscription catches update
 * failures and reports them as a Failed step and finish state instead of throwing.
 */
using MivaVex.SecurityManager.Base.DTO.ReportScheduling;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Subscriptions
{
    public class ScheduledReportsManager : IScheduledReportsManager
    {
        private readonly IPointSecurityContext _pointSecurityContext;
        private readonly IScheduledReportsService _scheduledReportsService;

        public ScheduledReportsManager(IPointSecurityContext pointSecurityContext, IScheduledReportsService scheduledReportsService)
        {
            _pointSecurityContext = pointSecurityContext;
            _scheduledReportsService = scheduledReportsService;
        }

        /// <summary>
        /// The service method is passed as a delegate, so executeAction handles the notifier
        /// sequence the same way for start, pause and delete.
        /// </summary>
        public Task StartSubscription(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequestDTO, Base.Interfaces.IProgressNotifier progressNotifier)
            => executeAction(scheduledReportsAndSubscriptionsActionRequestDTO, progressNotifier, _scheduledReportsService.StartScheduledReport, "Subscriptions started: ");

        public Task PauseSubscription(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequestDTO, Base.Interfaces.IProgressNotifier progressNotifier)
            => executeAction(scheduledReportsAndSubscriptionsActionRequestDTO, progressNotifier, _scheduledReportsService.PauseScheduledReport, "Subscriptions paused: ");

        public Task DeleteSubscriptionOrReport(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequestDTO, Base.Interfaces.IProgressNotifier progressNotifier)
            => executeAction(scheduledReportsAndSubscriptionsActionRequestDTO, progressNotifier, _scheduledReportsService.DeleteScheduledReport, "Subscriptions/reports deleted: ");

        public async Task SendSubscriptionNow(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequestDTO, Base.Interfaces.IProgressNotifier progressNotifier)
        {
            // The count covers every entry in the request, including report entries that the loop
            // below skips.
            progressNotifier.OnJobStarted(new InitialEntityDTO(scheduledReportsAndSubscriptionsActionRequestDTO.ScheduledReportsAndSubscriptions.Count));

            // When running is not allowed, the job is finished as Failed right after starting,
            // with no update message and nothing sent.
            if (!_scheduledReportsService.AreScheduledReportsAllowedToRun(Activation.L.E))
            {
                progressNotifier.OnJobFinished(null, ProgressActionStateEnum.Failed);
                return;
            }

            foreach (var scheduledReportsAndSubscriptions in scheduledReportsAndSubscriptionsActionRequestDTO.ScheduledReportsAndSubscriptions)
            {
                // Only subscription entries that carry an id are sent; other entries are skipped
                // without any message, yet their names still appear in the "Subscriptions sent"
                // text below.
                if (scheduledReportsAndSubscriptions.IsSubscription)
                {
                    if (scheduledReportsAndSubscriptions.SubscriptionId.HasValue)
                    {
                        // Each subscription is loaded and sent before the next one starts. An
                        // exception here stops the loop and propagates, so OnJobFinished is never
                        // called for this job.
                        var subscripton = await _scheduledReportsService.GetSubscriptionById(scheduledReportsAndSubscriptions.SubscriptionId.Value);
                        await _scheduledReportsService.GenerateAndSendReports(subscripton);
                    }
                }
            }

            // Lists the names of all request entries, whether or not they were sent.
            progressNotifier.OnJobUpdated(new ScheduledReportsAndSubscriptionsActionResponseDTO
            {
                Message = "Subscriptions sent: " + getScheduledReportsJoinedString(scheduledReportsAndSubscriptionsActionRequestDTO.ScheduledReportsAndSubscriptions)
            });
            progressNotifier.OnJobFinished(null, ProgressActionStateEnum.Success);
            return;
        }

        public async Task EditSubscription(SubscriptionInfoDTO subscriptionInfo, Base.Interfaces.IProgressNotifier progressNotifier)
        {
            progressNotifier.OnJobStarted(new InitialEntityDTO(1));
            // This flag picks both the update message and the final state, so exactly one
            // OnJobUpdated call follows the start.
            var hadErrors = false;
            try
            {
                // Receives the injected security context together with the edited data.
                await _scheduledReportsService.UpdateSubscription(subscriptionInfo, _pointSecurityContext);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; its message is forwarded as ErrorMessage with a
                // Failed step status.
                hadErrors = true;
                progressNotifier.OnJobUpdated(new ScheduledReportsAndSubscriptionsActionResponseDTO
                {
                    Message = "Editing subscription " + subscriptionInfo.Name + " ended with errors",
                    ErrorMessage = ex.Message,
                    LoadingStepStatus = LoadingStepStatusEnum.Failed
                });
            }

            if (!hadErrors)
            {
                progressNotifier.OnJobUpdated(new ScheduledReportsAndSubscriptionsActionResponseDTO
                {
                    Message = "Edited subscription: " + subscriptionInfo.Name
                });
            }

            // Failed when the update threw, otherwise Success.
            progressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.Failed : ProgressActionStateEnum.Success);
        }

        private async Task executeAction(ScheduledReportsAndSubscriptionsActionRequestDTO scheduledReportsAndSubscriptionsActionRequestDTO, Base.Interfaces.IProgressNotifier progressNotifier, Func<ScheduledReportsAndSubscriptionsActionRequestDTO, Base.Interfaces.IPointSecurityContext, Task> action, string progressMessage)
        {
            progressNotifier.OnJobStarted(new InitialEntityDTO(scheduledReportsAndSubscriptionsActionRequestDTO.ScheduledReportsAndSubscriptions.Count));
            // Exceptions from the action are not caught, so after a failure no update or finish is
            // sent for a job already reported as started.
            await action.Invoke(scheduledReportsAndSubscriptionsActionRequestDTO, _pointSecurityContext);
            progressNotifier.OnJobUpdated(new ScheduledReportsAndSubscriptionsActionResponseDTO
            {
                Message = progressMessage + getScheduledReportsJoinedString(scheduledReportsAndSubscriptionsActionRequestDTO.ScheduledReportsAndSubscriptions)
            });
            progressNotifier.OnJobFinished(null, ProgressActionStateEnum.Success);
        }

        private string getScheduledReportsJoinedString(System.Collections.Generic.List<ScheduledReportAndSubscriptionRequestDTO> scheduledReportsAndSubscriptions)
        {
            // Example: names "Weekly" and "Audit" give "Weekly, Audit"; an empty list gives an
            // empty string, leaving the message as just its prefix.
            return string.Join(", ", scheduledReportsAndSubscriptions.Select(s => s.ReportOrSubscriptionName));
        }
    }
}
