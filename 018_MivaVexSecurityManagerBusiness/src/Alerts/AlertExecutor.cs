/*
 * Runs every enabled alert of one tenant against an audit batch, stores the hits as alert history
 * and mails the ones not throttled. Execute wraps the async executeAlerts, catches what escapes it
 * and sends one telemetry event per run through AlertOperationData, which counts alerts, hits and
 * mails while its stopwatch times the run. executeAlerts queries audit data for each alert in
 * parallel and collects hits and failures in concurrent bags. It then runs the throttle check, the
 * principal lookup in createActorDictionary, the history insert and the mail sending one after
 * another; mails are built from the stored history, so the insert must come first.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Common.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Alerts.Utils;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.FeatureUsage.Helpers;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Alerts
{
    /// <summary>
    /// One instance serves one tenant: the tenant id and guid are fixed at construction and passed
    /// to every service call.
    /// </summary>
    public class AlertExecutor : IAlertExecutor
    {
        private readonly int _tenantId;
        private readonly Guid _tenantGuid;

        private readonly IAlertFactory _alertFactory;

        private readonly IAuditDataMapper _auditDataMapper;

        private readonly IAlertService _alertService;
        private readonly IAlertMailManager _alertMailManager;
        private readonly IAlertContextFactory _alertContextFactory;
        private readonly IPrincipalService _principalService;
        private readonly IAnalyticsMonitor _analyticsMonitor;
        private readonly IAuditService _auditService;

        private readonly Base.ApplicationTelemetry.IApplicationTelemetryService _applicationTelemetryService;

        /// <summary>
        /// Used as PerformedByUsername when a triggered alert's hits come from more than one actor;
        /// such entries are left out of the principal lookup.
        /// </summary>
        private const string STR_MultipleUsers = "Multiple users";
        
        public AlertExecutor(int tenantId,
                             Guid tenantGuid,
                             IAlertFactory alertFactory,
                             IAuditDataMapper auditDataMapper,
                             IAlertService alertService,
                             IAlertMailManager alertMailManager,
                             IAlertContextFactory alertContextFactory,
                             IPrincipalService principalService, 
                             IAnalyticsMonitor analyticsMonitor,
                             IAuditService auditService,
                             Base.ApplicationTelemetry.IApplicationTelemetryService applicationTelemetryService)
        {
            _tenantId = tenantId;
            _tenantGuid = tenantGuid;
            _auditDataMapper = auditDataMapper;
            _alertService = alertService;
            _alertMailManager = alertMailManager;
            _alertFactory = alertFactory;
            _alertContextFactory = alertContextFactory;
            _principalService = principalService;
            _analyticsMonitor = analyticsMonitor;
            _auditService = auditService;
            _applicationTelemetryService = applicationTelemetryService;
        }

        /// <summary>
        /// Caps parallel alert runs at the core count and never above 4: 2 cores give 2, and 16
        /// cores give 4.
        /// </summary>
        private int maxConcurrentAlerts
        {
            get {
                return Math.Min(4, Environment.ProcessorCount);
            }
        }

        /// <summary>
        /// Blocks the caller until the whole run ends. An exception escaping executeAlerts is
        /// logged, recorded and marked in HadErrors instead of being rethrown, and the telemetry
        /// event is sent whether or not the run failed.
        /// </summary>
        public void Execute(Guid auditBatchGuid, IReadOnlyList<AuditBlobExportData> commitExportData)
        {
            // Batch totals are summed from the export data before the run; an empty list gives 0
            // events and 0 bytes. The stopwatch inside AlertOperationData starts here.
            var operationData = new AlertOperationData()
            {
                TenantId = _tenantGuid,
                StartTime = DateTime.Now,
                AuditEventsInExecutionBatch = commitExportData.Sum(x => x.TotalEvents),
                AuditEventsExecutionBatchSizeInBytes = commitExportData.Sum(x => x.ByteSize)
            };
            try
            {
                executeAlerts(auditBatchGuid, operationData).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);
                operationData.HadErrors = true;
                _analyticsMonitor.RecordException(e);
            }
            finally
            {
                // Read once so the threshold check and the segment values use the same figure.
                double operationDurationRoundedSeconds = operationData.DurationInSeconds;

                _applicationTelemetryService.TrackEvent(operationData.ToTelemetryEvent());
                // Runs longer than 300 seconds are also reported as a feature event, with the
                // duration rounded to two places: 312.456 seconds is sent as 312.46.
                if (operationDurationRoundedSeconds > 300)
                {
                    _analyticsMonitor.TrackFeature(TrackedFeature.Create("Alert Execution")
                                                .SetValue(Math.Round(operationDurationRoundedSeconds, 2))
                                                .AddSegmentation("Duration", $"{Math.Round(operationDurationRoundedSeconds, 2)}")
                                                .AddSegmentation("Total Enabled Alerts", operationData.TotalEnabledAlerts.GetRange())
                                                .AddSegmentation("Events in commit", $"{operationData.AuditEventsInExecutionBatch}")
                                                .AddSegmentation("Index size (Bytes)", $"{operationData.AuditEventsExecutionBatchSizeInBytes}"));
                }
            }
        }

        /// <summary>
        /// The guid parameter carries the audit batch guid from Execute and is stamped on each
        /// alert's query.
        /// </summary>
        private async Task executeAlerts(Guid alertGuid, AlertOperationData alertOperationData)
        {
            // Ten-minute limit for the parallel loop: once it fires, no new alert iteration starts
            // and Parallel.ForEach throws OperationCanceledException.
            var cancellationSource = new CancellationTokenSource(new TimeSpan(0, 10, 0));
            var enabledAlerts = (await _alertService.GetAllAlertInstances(_tenantId)).Where(ai => ai.IsEnabled).ToList();
            // One context is built for all enabled alerts and shared by every parallel iteration.
            var alertContext = await _alertContextFactory.CreateAlertContext(_tenantGuid, _tenantId, enabledAlerts);

            alertOperationData.TotalEnabledAlerts = enabledAlerts.Count;

            // Concurrent bags because the parallel body adds to them from several threads.
            var triggeredAlerts = new ConcurrentBag<TriggeredAlerts>();

            var failedAlerts = new ConcurrentBag<FailedAlerts>();

            try
            {
                // Each alert fails on its own: its exception is recorded in failedAlerts and the
                // other alerts keep running. Alert objects are created inside each iteration, so an
                // unknown alert type lands in failedAlerts too.
                Parallel.ForEach(enabledAlerts, new ParallelOptions()
                {
                    MaxDegreeOfParallelism = maxConcurrentAlerts,
                    CancellationToken = cancellationSource.Token
                },
                alertInstance =>
                {
                    try
                    {
                        var alert = _alertFactory.CreateAlert(alertInstance.Type, alertInstance);
                        var alertQuery = alert.CreateAuditQuery(alertContext);
                        alertQuery.BatchId = alertGuid;

                        // Raw rows are capped at 1000 per alert. The query gets
                        // CancellationToken.None, so the ten-minute limit does not stop a query
                        // that is already running.
                        var cosmosDbResult = (_auditService as CosmosAuditService).GetCosmosRawAuditData(alertQuery,
                                                                                                         CancellationToken.None,
                                                                                                         maxResultsToReturn: 1000);
                        var auditData = alert.ProcessAuditData(cosmosDbResult.ToList(), _auditDataMapper, alertContext);
                        if (auditData.HasResults)
                        {
                            // More than one distinct actor among the rows gives STR_MultipleUsers;
                            // otherwise the single actor is taken from the first row.
                            // PerformedOnUTC is the earliest creation time among the rows.
                            var distinctUsersPerformingChanges = auditData.AuditData.Select(x => x.ActorUser).Distinct().Count() > 1;
                            triggeredAlerts.Add(new TriggeredAlerts()
                            {
                                AlertInstance = alert.AlertInstance,
                                Details = alert.GenerateAlertDetails(),
                                AuditQuery = auditData.AuditQuery.ConvertToJson(),
                                NumberOfHits = auditData.NumberOfHits,
                                PerformedByUsername = distinctUsersPerformingChanges ? STR_MultipleUsers : 
                                                      auditData.AuditData.First().ActorUser,
                                PerformedOnUTC = auditData.AuditData.OrderBy(x => x.CreationTime).First().CreationTime.ToUniversalTime(),
                                AlertName = alert.GetAlertInfo().Name
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        LogManager.WriteException(e, $"Error while executing: ${alertInstance?.Type}");
                        // -1 marks a failure where the alert instance is null.
                        failedAlerts.Add(new FailedAlerts() { AlertId = alertInstance?.Id ?? -1, Reason = e });
                        _analyticsMonitor.RecordException(e);
                    }
                });
            }
            catch (OperationCanceledException)
            {
                // After a timeout the run goes on with the hits gathered so far: the counts,
                // history and mails below still run, and the flag goes into telemetry.
                alertOperationData.AlertDurationLongerThan10Min = true;
            }
            

            alertOperationData.TotalAlertHits = triggeredAlerts.Count;
            // Any alert that threw marks the run as having errors.
            alertOperationData.HadErrors |= !failedAlerts.IsEmpty;

            // The throttle check gets all triggered alerts. Only the alerts it returns are mailed,
            // but history is stored for all of them.
            var alertsThatShouldSendMail = await _alertMailManager.TrimAlertsThatAreThrottled(triggeredAlerts.ToList());
            var userDictionary = await createActorDictionary(triggeredAlerts);

            // One timestamp for the whole run, so every history entry of this run shares
            // TriggeredOnUTC.
            var triggeredTime = DateTime.UtcNow;
            // Ids of the alerts picked for mail. Each iteration adds at most one triggered entry,
            // so an id marks that alert's history entry as emailed.
            var shouldSendMail = new HashSet<int>(alertsThatShouldSendMail.Select(ai => ai.AlertInstance.Id));
            // Performers missing from the dictionary get a null principal id.
            var alertHistoryToStore = triggeredAlerts.Select(ta => new NewAlertHistoryEntry
            {
                AlertId = ta.AlertInstance.Id,
                IsEmailSent = shouldSendMail.Contains(ta.AlertInstance.Id),
                AuditQuery = ta.AuditQuery,
                Status = (int)AlertStatusEnum.Active,
                NumberOfHits = ta.NumberOfHits,
                TriggeredOnUTC = triggeredTime,
                PerformedByUsername = ta.PerformedByUsername,
                PerformedByPrincipalId = userDictionary.ContainsKey(ta.PerformedByUsername) ? userDictionary[ta.PerformedByUsername] : (int?)null,
                PerformedOnUTC = ta.PerformedOnUTC
            });
            // Inserted before the mail infos are built, because CreateAlertMailInfos takes the
            // stored entries.
            var storedAlertHistory = await _alertService.InsertExecutedAlerts(alertHistoryToStore);
            
            await _alertMailManager.TryToSendAlertMails(_tenantId, 
                                                        await _alertMailManager.CreateAlertMailInfos(_tenantGuid,
                                                                                                     alertsThatShouldSendMail,
                                                                                                     storedAlertHistory));
            // Counts the alerts picked for mail, not a result reported by TryToSendAlertMails.
            alertOperationData.TotalMailsSent = alertsThatShouldSendMail.Count;
        }

        /// <summary>
        /// Maps performer usernames to principal ids in two steps: a direct lookup, then a lookup
        /// as external usernames for the names the first step missed. Example: for names a, b and c
        /// the first call returns a and c, so the counts 3 and 2 differ; b is collected as external
        /// and added if the second call finds it.
        /// </summary>
        private async Task<Dictionary<string, int>> createActorDictionary(ConcurrentBag<TriggeredAlerts> triggeredAlerts)
        {
            var performedByUsernames = triggeredAlerts.Where(x => x.PerformedByUsername != STR_MultipleUsers)
                                                      .Select(x => x.PerformedByUsername)
                                                      .Distinct()
                                                      .ToList();
            var userDictionary = await _principalService.GetPrincipalIdsForUsernames(_tenantId, performedByUsernames);

            // Case-insensitive set, so a name the service returned in another case still counts as
            // found.
            var userDictionaryKeys = new HashSet<string>(userDictionary.Keys, StringComparer.OrdinalIgnoreCase);
            var externalUsernames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // if we found all users, we don't have to do anything else
            if (performedByUsernames.Count == userDictionaryKeys.Count)
            {
                return userDictionary;
            }

            foreach (var username in performedByUsernames)
            {
                if (!userDictionaryKeys.Contains(username))
                {
                    externalUsernames.Add(username);
                }
            }

            if (!externalUsernames.Any())
            {
                return userDictionary;
            }

            var externalPrincipals = await _principalService.GetPrincipalsForExternalUsernames(_tenantId, externalUsernames.ToList());
            foreach (var ep in externalPrincipals)
            {
                // Ids from the first lookup are never overwritten by external results.
                if (!userDictionary.ContainsKey(ep.Key))
                {
                    userDictionary[ep.Key] = ep.Value.PrincipalID;
                }
            }

            return userDictionary;
        }

        /// <summary>
        /// One alert that threw, with its exception; in this class the bag of these is only checked
        /// for being empty.
        /// </summary>
        private class FailedAlerts
        {
            public int AlertId { get; set; }
            public Exception Reason { get; set; }
        }
    }
}
