/*
 * Base for site administration alerts over SharePointSharingAuditData. createAuditQuery requests
 * the alert's operations together with the subclass's IgnoredEvents. processAuditData groups the
 * results by CorrelationId and drops each group that contains an ignored operation, so those extra
 * operations only suppress. GenerateAlertDetails maps the survivors to SiteAlertDetailsData and
 * takes Details from the subclass's getDetails, which often uses getSiteName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
    public abstract class SiteAdministrationActivitiesAlertBase : AlertBase<SharePointSharingAuditData>
    {
        /// <summary>
        /// Empty by default, so nothing is added to the query or filtered out; subclasses override
        /// it to name suppressing operations. A new list is built on each read.
        /// </summary>
        protected virtual List<string> IgnoredEvents => new List<string>();

        protected SiteAdministrationActivitiesAlertBase(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }

        protected override BaseQueryableProperties createAuditQuery(IAlertContext alertContext, List<string> effectiveAuditEvents)
        {
            // Copied so that effectiveAuditEvents is left unchanged.
            var operations = new List<string>(effectiveAuditEvents);
            operations.AddRange(IgnoredEvents);

            var sharePointQueryableProperties = new SharePointQueryableProperties
            {
                OrganizationId = alertContext.TenantGuid,
                Operation = QueryDataMapper.CreateQueryableCollection(operations.ToList(), false),
                CreationTime = createQueryableDateRange()
            };

            if (AlertInstance.Scope == Base.Enums.Alerts.AlertScopeEnum.Site)
            {
                // Site scope requires a SiteAlertInstanceDTO carrying a SiteGuid, or this throws;
                // other scopes run tenant-wide.
                if (!(AlertInstance is SiteAlertInstanceDTO siteAlertInstance) || !siteAlertInstance.SiteGuid.HasValue)
                {
                    throw new ArgumentNullException("Invalid alert parameters. SiteGuid should be set for site alerts");
                }

                sharePointQueryableProperties.Site = siteAlertInstance.SiteGuid;
            }

            return sharePointQueryableProperties;
        }

        protected override (List<SharePointSharingAuditData>, int) processAuditData(
            IAlertContext alertContext, List<SharePointSharingAuditData> rawAuditData)
        {
            // With no IgnoredEvents, every record that has a CorrelationId survives; records
            // lacking one are always dropped.
            var allEvents = rawAuditData.Where(ad => !string.IsNullOrEmpty(ad.CorrelationId))
                .GroupBy(ad => ad.CorrelationId).Where(ad => !ad.Any(isIgnoredEvent))
                .SelectMany(ad => ad).ToList();

            return (allEvents, allEvents.Count());
        }

        private bool isIgnoredEvent(SharePointSharingAuditData auditRecord) => IgnoredEvents.Any(auditRecord.IsOperation);

        public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
        {
            foreach (SharePointSharingAuditData auditDataRecord in AuditData)
            {
                // Site becomes SiteGuid only if it parses as a GUID; otherwise SiteGuid is null.
                var alertData = new SiteAlertDetailsData()
                {
                    PerformedBy = auditDataRecord.UserId,
                    PerformedOn = auditDataRecord.CreationTime,
                    IpAddress = auditDataRecord.IpAddress,
                    SiteUrl = auditDataRecord.ObjectId,
                    SiteGuid = Guid.TryParse(auditDataRecord.Site, out var siteGuid) ? siteGuid : (Guid?)null,
                    SiteDatabaseId = getSiteDatabaseId(),
                    Details = getDetails(auditDataRecord),
                };

                yield return alertData;
            }
        }

        protected string getSiteName(string siteUrl)
        {
            var match = Regex.Match(siteUrl, ".*/sites/(.*?)/?$");

            return match.Success
                ? match.Groups[1].Value
                : siteUrl;
        }
     
        /// <summary>
        /// Builds the Details text for one record that survived processAuditData.
        /// </summary>
        protected abstract string getDetails(SharePointSharingAuditData auditData);
    }
}
