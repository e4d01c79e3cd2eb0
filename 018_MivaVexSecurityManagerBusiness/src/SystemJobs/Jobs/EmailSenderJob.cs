/*
 * Sends queued email requests for every tenant in parallel, but only once the activation status
 * check passes. Execute blocks on executeInternal, which starts one loop per tenant and waits for
 * all of them. Each loop reads up to 100 requests from the last five days and sends them with the
 * tenant's configured sender, recording telemetry for each. It then deletes the processed requests
 * and logs a sent count. The loops share _workInProgress and _shouldStopOtherJobs: a tenant with
 * nothing to send, or at its daily limit, marks itself idle and waits a minute, and the tenant
 * that finds every tenant idle sets the flag that ends all loops.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Business.SystemJobs.Helpers;


namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class EmailSenderJob : IJob
    {
        #region Fields
        private readonly ISettingsService _settingsService;
        private readonly ITenantService _tenantService;
        private readonly IEmailRepository _emailRepository;
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly IApplicationTelemetryService _applicationTelemetryService;
        private const int INT_ExchangeDailyLimitForSentEmails = 9500; // 10,000 emails/day is the specified limit of exchange 365 and office 365
        private const int INT_SMTPDailyLimitForSentEmails = 100000;
        /// <summary>
        /// Set by whichever tenant loop finds every tenant idle; volatile so that the other loops'
        /// while conditions see the change.
        /// </summary>
        private volatile bool _shouldStopOtherJobs;
        /// <summary>
        /// Maps each tenant DatabaseId to whether that tenant's loop still has work; every tenant
        /// loop writes to it at the same time.
        /// </summary>
        private readonly ConcurrentDictionary<int, bool> _workInProgress = new ConcurrentDictionary<int, bool>();
        #endregion

        #region Ctors
        public EmailSenderJob(ISettingsService settingsService, ITenantService tenantService, IEmailRepository emailRepository, IEmailSenderFactory emailSenderFactory, IApplicationTelemetryService applicationTelemetryService)
        {

            _settingsService = settingsService;
            _tenantService = tenantService;
            _emailRepository = emailRepository;
            _emailSenderFactory = emailSenderFactory;            
            _applicationTelemetryService = applicationTelemetryService;

        }
        #endregion

        #region Public methods

        /// <summary>
        /// Blocks the calling thread until every tenant's sending loop has finished.
        /// </summary>
        public void Execute()
        {
            executeInternal().GetAwaiter().GetResult();
        }

        private async Task executeInternal()
        {
            // Work proceeds only when Activation.L.Stat() returns LSE.Valid or LSE.DemoPeriod; any
            // other status returns without touching tenants.
            LSE en = Activation.L.Stat();

            if (en == LSE.Valid ||
                en == LSE.DemoPeriod)
            {
                var tenants = await _tenantService.GetAllBaseInfo();
                var jobs = new List<Task>();
                foreach (var tenant in tenants)
                {
                    // Each tenant is marked busy before its loop starts, so an idle tenant
                    // checking the all-idle condition counts this one as still working.
                    _workInProgress[tenant.DatabaseId] = true;
                    var sendingTask = sendPendingEmailRequestPerTenant(tenant);
                    jobs.Add(sendingTask);
                }

                await Task.WhenAll(jobs);
            }
        }

        private async Task sendPendingEmailRequestPerTenant(TenantInfo tenant)
        {
            try
            {
            do
            {
                var batch = 100;
                var fromDaysAgo = 5;

                var dateStart = DateTime.Now;
                // The request query starts without being awaited, so it runs alongside the
                // settings and sent-count lookups and is awaited after them.
                var emailRequestsTask = _emailRepository.GetBatchEmailRequestsByTenantId(tenant.DatabaseId, batch, dateStart.AddDays(-fromDaysAgo));
                var settings = await _settingsService.GetEmailSettings(tenant.TenantId);
                var selectedEmailMode = settings.SelectedEmailMode;

                // Counts the emails sent in the selected mode during the 24 hours before
                // dateStart; the daily-limit check below uses this count.
                var emailsSentInLast24Hours = await _emailRepository.GetNumberOfEmailsSent(tenant.DatabaseId, dateStart.AddDays(-1), dateStart, selectedEmailMode);

                //get emails and check if it is empty
                var pendingEmailRequests = (await emailRequestsTask).ToList();

                // Either no pending requests, or a batch that would cross the daily cap, makes the
                // tenant idle for this pass.
                if (!pendingEmailRequests.Any() || isDailyLimitForSendingEmailsReached(emailsSentInLast24Hours, selectedEmailMode, batch))
                {
                    // If some other tenant is still busy, the loop sleeps one minute and queries
                    // again instead of exiting.
                    _workInProgress[tenant.DatabaseId] = false;

                    //check to stop other jobs from executing if nothing to be sent anymore
                    if (_workInProgress.Values.All(x => !x))
                    {
                        _shouldStopOtherJobs = true;
                        break;
                    }
                    //if daily limit is reached, send pending emails to the other day
                    await Task.Delay(60 * 1000);
                }
                else
                {
                    // Set back to busy in case an earlier pass marked this tenant idle, so an
                    // all-idle check in another loop does not stop the job.
                    _workInProgress[tenant.DatabaseId] = true;
                    //send pending emails
                    var emailSender = _emailSenderFactory.CreateConcreteEmailSender(tenant.TenantId);
                    var requestIdsToDelete = new List<int>();

                    foreach (var emailRequest in pendingEmailRequests)
                    {
                        var messageData = emailRequest.MessageData;
                        SentEmailOperationData logTrackingEvent = new SentEmailOperationData
                        {
                            TenantId = tenant.DatabaseId,
                            SentTo = messageData.SendTo,
                            TimeRequested = emailRequest.DateRequested.ToUniversalTime(),
                            TimeProcessed = DateTime.UtcNow,
                            EmailTemplateName = messageData.EmailTemplate.TemplateName,
                            EmailMode = selectedEmailMode
                        };
                        // A request with an empty SendTo skips both sending and telemetry through
                        // continue, but the finally block still queues its Id for deletion. Failed
                        // sends are logged and deleted too, so no request is retried.
                        try
                        {
                            //in case SendTo is empty, we have already deleted its request (at the end of the for loop)
                            if (string.IsNullOrEmpty(messageData.SendTo))
                                continue;
                            await emailSender.SendEmailAsync(messageData);
                            logTrackingEvent.SentSuccessfully = true;
                        }
                        catch (Exception ex)
                        {
                            logTrackingEvent.SentSuccessfully = false;
                            logTrackingEvent.Error = ex.Message.Replace(Environment.NewLine, " ");
                            LogManager.WriteException(ex);
                        }
                        finally
                        {
                            requestIdsToDelete.Add(emailRequest.Id);
                        }
                        _applicationTelemetryService.TrackEvent(logTrackingEvent.ToTelemetryEvent());
                    }
                    
                    // Deletion and the sent-count log run together. The count is
                    // requestIdsToDelete.Count, which includes failed requests and requests with
                    // an empty address.
                    var deleteEmails = _emailRepository.DeleteEmailRequests(requestIdsToDelete);
                    var logSentEmailsToDatabase = _emailRepository.LogSentEmails(tenant.DatabaseId,
                        DateTime.Now, requestIdsToDelete.Count, selectedEmailMode);
                    await Task.WhenAll(deleteEmails, logSentEmailsToDatabase);
                }
            } while (!_shouldStopOtherJobs);
            }
            finally
            {
                // Marks the tenant idle whether the loop ended through the stop flag or through an
                // exception; an exception then reaches Task.WhenAll in executeInternal.
                _workInProgress[tenant.DatabaseId] = false;
            }
        }

        /// <summary>
        /// Returns true when sending another full batch would push the 24-hour count past the
        /// mode's cap. For example, 9,450 sent plus a batch of 100 gives 9,550, which is above
        /// 9,500 for OutlookAndOffice365. Modes other than OutlookAndOffice365 and SMTP always
        /// return false.
        /// </summary>
        private bool isDailyLimitForSendingEmailsReached(int emailsSentInLast24Hours, EmailModeEnum selectedEmailMode, int batch)
        {
            return (selectedEmailMode == EmailModeEnum.OutlookAndOffice365 && emailsSentInLast24Hours + batch > INT_ExchangeDailyLimitForSentEmails) ||
                   (selectedEmailMode == EmailModeEnum.SMTP && emailsSentInLast24Hours + batch > INT_SMTPDailyLimitForSentEmails);
        }
        #endregion
    }
}
