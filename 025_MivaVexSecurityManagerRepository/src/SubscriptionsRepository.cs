/*
 * Reads and writes report subscriptions, stored as ScheduledReportSet rows that each own
 * ScheduledReport rows, through Entity Framework, and converts them to and from SubscriptionInfo
 * and ScheduledReportInfo with the injected AutoMapper instance. Every method opens its own
 * SSMEntities context and disposes it before returning, so no tracked entities carry over between
 * calls. Mapping of loaded entities always happens inside the using block, while the context is
 * still open. Missing ids return null or do nothing in the read and delete methods, but throw in
 * the status, update and enable methods.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.ReportScheduling;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;
using MivaVex.SecurityManager.DataLayer;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace MivaVex.SecurityManager.Repository
{
    public class SubscriptionsRepository : ISubscriptionsRepository
    {
        /// <summary>
        /// Used for every conversion here, so it must have maps set up for ScheduledReportSet to
        /// and from SubscriptionInfo and for ScheduledReport to ScheduledReportInfo.
        /// </summary>
        protected readonly IMapper _mapper;

        public SubscriptionsRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        public async Task<List<SubscriptionInfo>> GetAllSubscriptionsForTenant(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // Include loads each set's reports and principal in the same query, so
                // mapSubscriptionInfo can read them.
                var subscriptions = await context.ScheduledReportSets.Include(t => t.ScheduledReports)
                                           .Include(t => t.Principal)
                                           .Where(t => t.TenantID == tenantId).ToListAsync();

                // Mapping runs before the context is disposed; a tenant with no sets gives an
                // empty list, not null.
                return mapSubscriptionInfo(subscriptions);
            }
        }

        public async Task<List<SubscriptionInfo>> GetSubscriptionsByOwnerId(int tenantId, int subscriptionOwnerId)
        {
            using (var context = new SSMEntities())
            {
                var subscriptions = await context.ScheduledReportSets
                    .Include(t => t.ScheduledReports)
                    .Include(t => t.Principal)
                    .Where(t => t.TenantID == tenantId && t.SubscriptionOwnerPrincipalID == subscriptionOwnerId)
                    .ToListAsync();

                return mapSubscriptionInfo(subscriptions);
            }
        }

        public async Task<SubscriptionInfo> GetSubscriptionById(int subscriptionId)
        {
            using (var context = new SSMEntities())
            {
                // ScheduledReports is not included here; the mapping below reads it while the
                // context is still open.
                var subscription = await context.ScheduledReportSets.FindAsync(subscriptionId);

                if (subscription == null)
                    return null;

                // AfterMap replaces whatever the base map put in ScheduledReports with a list
                // mapped report by report, the same way mapSubscriptionInfo does.
                return _mapper.Map<ScheduledReportSet, SubscriptionInfo>(subscription, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        dest.ScheduledReports = src.ScheduledReports.Select(report =>
                        {
                            return _mapper.Map<ScheduledReport, ScheduledReportInfo>(report);
                        }).ToList();
                    });
                });
            }
        }

        public async Task<ScheduledReportInfo> GetScheduledReportById(int scheduledReportId)
        {
            using (var context = new SSMEntities())
            {
                var scheduledReport = await context.ScheduledReports.FindAsync(scheduledReportId);

                if (scheduledReport == null)
                    return null;

                return _mapper.Map<ScheduledReport, ScheduledReportInfo>(scheduledReport);
            }
        }

        public async Task DeleteSubscriptionById(int subscriptionId)
        {
            using (var context = new SSMEntities())
            {
                // The child reports are included so RemoveRange below has the loaded collection to
                // delete.
                var subscription = await context.ScheduledReportSets.Include(t => t.ScheduledReports)
                    .FirstOrDefaultAsync(t => t.ID == subscriptionId);

                if (subscription == null)
                    return;


                // Both the child reports and the set are marked for removal before one
                // SaveChangesAsync commits them together.
                context.ScheduledReports.RemoveRange(subscription.ScheduledReports);
                context.ScheduledReportSets.Remove(subscription);
                await context.SaveChangesAsync();
            }
        }

        public async Task DeleteScheduledReportById(int scheduledReportId)
        {
            using (var context = new SSMEntities())
            {
                var scheduledReport = await context.ScheduledReports.FindAsync(scheduledReportId);

                // An unknown id is a silent no-op; the caller cannot tell whether anything was
                // deleted.
                if (scheduledReport == null)
                    return;

                context.ScheduledReports.Remove(scheduledReport);
                await context.SaveChangesAsync();
            }
        }

        public async Task SetSubscriptionStatus(int subscriptionId, DateTime lastRunOn, bool lastRunFailed, string lastRunFailReason)
        {
            using (var context = new SSMEntities())
            {
                var subscription = await context.ScheduledReportSets.FindAsync(subscriptionId);
                if (subscription == null)
                    throw new Exception($"Update failed. Unable to find subscription with id {subscriptionId}.");

                // ToUniversalTime converts Local and Unspecified kinds as local time and leaves a
                // Utc value unchanged, so callers may pass either.
                subscription.LastRunOnUTC = lastRunOn.ToUniversalTime();
                subscription.LastRunFailed = lastRunFailed;
                // On failure, LastSuccessfulRunOnUTC keeps its previous value; on success it is
                // set to this run and any earlier fail reason is cleared.
                if (lastRunFailed)
                {
                    subscription.LastRunFailReason = lastRunFailReason;
                }
                else
                {
                    subscription.LastSuccessfulRunOnUTC = lastRunOn.ToUniversalTime();
                    subscription.LastRunFailReason = null;
                }

                await context.SaveChangesAsync();
            }
        }

        public async Task<int> CreateSubscription(SubscriptionInfo subscription)
        {
            using (var context = new SSMEntities())
            {
                // Add returns the entity it tracks, and its ID is read only after the save so a
                // key filled in by the database is returned.
                var createdSubscription = context.ScheduledReportSets.Add(_mapper.Map<SubscriptionInfo, ScheduledReportSet>(subscription));

                await context.SaveChangesAsync();

                return createdSubscription.ID;
            }
        }

        /// <summary>
        /// Carries a fixed message and is thrown only by UpdateSubscription; the other lookups
        /// throw a plain Exception.
        /// </summary>
        public class SubscriptionNotFoundException : ApiException
        {
            public SubscriptionNotFoundException() : base("Subscription not found.")
            {
            }
        }

        public async Task UpdateSubscription(int subscriptionId, SubscriptionInfo subscriptionInfo)
        {
            using (var context = new SSMEntities())
            {
                // Find here is synchronous, unlike the FindAsync calls in the other methods.
                var subscription = context.ScheduledReportSets.Find(subscriptionId);

                if (subscription == null)
                    throw new SubscriptionNotFoundException();

                // The mapped entity is never attached; it only serves as a source for the fields
                // copied below. Fields not copied, such as IsEnabled, the owner, tenant, last-run
                // values and the child reports, keep their stored values.
                var updatedSubscription = _mapper.Map<SubscriptionInfo, ScheduledReportSet>(subscriptionInfo);

                subscription.Name = updatedSubscription.Name;
                subscription.SendToEmail = updatedSubscription.SendToEmail;
                subscription.EmailReceiversList = updatedSubscription.EmailReceiversList;
                subscription.EmailCustomMessage = updatedSubscription.EmailCustomMessage;
                subscription.SendToSharePoint = updatedSubscription.SendToSharePoint;
                subscription.SharePointUploadUrl = updatedSubscription.SharePointUploadUrl;
                subscription.SharePointDocLibGuid = updatedSubscription.SharePointDocLibGuid;
                subscription.SharePointSubsiteGuid = updatedSubscription.SharePointSubsiteGuid;
                subscription.UploadSiteID = updatedSubscription.UploadSiteID;
                subscription.Schedule = updatedSubscription.Schedule;

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Adds a single report row under scheduleID without checking that the set exists; the enum
        /// values are stored as their integer values.
        /// </summary>
        public async Task ScheduleReport(ScheduleReportDTO report, int scheduleID)
        {
            using (SSMEntities context = new SSMEntities())
            {
                // FilterHash is URL-decoded before it is stored, so for example "%3D" becomes "="
                // and a "+" becomes a space.
                context.ScheduledReports.Add(new MivaVex.SecurityManager.DataLayer.ScheduledReport
                {
                    ScheduledReportSetID = scheduleID,
                    ReportID = (int)report.ReportType,
                    ReportName = report.AttachmentName,
                    FiltersHash = HttpUtility.UrlDecode(report.FilterHash),
                    ReportUrl = report.ReportUrl,
                    ReportFormat = (int)report.ExportFormatType,
                });

                await context.SaveChangesAsync();
            }
        }

        public async Task SetSubscriptionEnabled(int subscriptionId, bool isEnabled)
        {
            using (var context = new SSMEntities())
            {
                // Only IsEnabled changes; a missing id throws rather than returning quietly.
                var subscription = context.ScheduledReportSets.Find(subscriptionId);
                if (subscription == null)
                    throw new Exception($"Enable failed. Unable to find subscription with id {subscriptionId}.");

                subscription.IsEnabled = isEnabled;

                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Maps each loaded set in input order, with the same AfterMap step as GetSubscriptionById;
        /// the child reports must already be loaded, as the Include calls in the two list queries
        /// ensure.
        /// </summary>
        private List<SubscriptionInfo> mapSubscriptionInfo(List<ScheduledReportSet> subscriptions)
        {
            var result = new List<SubscriptionInfo>();

            foreach (var item in subscriptions)
            {
                var subscription = _mapper.Map<ScheduledReportSet, SubscriptionInfo>(item, opt =>
                {
                    opt.AfterMap((src, dest) =>
                    {
                        // Each report is mapped on its own with the ScheduledReport to
                        // ScheduledReportInfo map, replacing whatever the set-level map put in
                        // ScheduledReports.
                        dest.ScheduledReports = src.ScheduledReports.Select(report =>
                        {
                            return _mapper.Map<ScheduledReport, ScheduledReportInfo>(report);
                        })
                            .ToList();
                    });
                });

                // An empty input list gives an empty result list.
                result.Add(subscription);
            }

            return result;
        }
    }
}
