/*
 * Base for SharePoint group alerts over any SharePointBaseAuditData type. The query asks for the
 * alert's own operations plus nine file-sharing ones. processAuditData then groups the results by
 * CorrelationId and discards each group touched by one of those nine, so they only act as
 * suppressors. Surviving records become SiteAlertDetailsData, whose Details text comes from the
 * subclass's getDetails.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using System.Linq;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Base.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
    public abstract class SharePointGroupAlert<T> : AlertBase<T> where T : SharePointBaseAuditData, new()
    {
        /// <summary>
        /// Fixed suppressor list shared by all instances. These operations are queried but never
        /// reported, because their presence removes their whole correlation group.
        /// </summary>
        private static readonly List<string> _ignoredFileSharingEvents = new List<string>()
        {
            AlertAuditDefinitions.CompanyLinkCreated,
            AlertAuditDefinitions.SecureLinkCreated,
            AlertAuditDefinitions.AddedToSecureLink,
            AlertAuditDefinitions.AnonymousLinkCreated,
            AlertAuditDefinitions.SiteCollectionCreated,
            AlertAuditDefinitions.AnonymousLinkUpdated,
            AlertAuditDefinitions.CompanyLinkUsed,
            AlertAuditDefinitions.UnsharedFileFolderSite,
            AlertAuditDefinitions.AnonymousLinkUsed
        };
        
        protected abstract string getDetails(T auditData);

        protected SharePointGroupAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }

        protected override BaseQueryableProperties createAuditQuery(IAlertContext alertContext, List<string> effectiveAuditEvents)
        {
            // Copied so that adding the suppressors does not change the caller's list.
            var operations = new List<string>(effectiveAuditEvents);
            operations.AddRange(_ignoredFileSharingEvents);
            
            var sharePointQueryableProperties = new SharePointQueryableProperties
            {
                OrganizationId = alertContext.TenantGuid,
                Operation = QueryDataMapper.CreateQueryableCollection(operations, false),
                CreationTime = createQueryableDateRange()
            };
            
            // Site-scoped alerts need a SiteAlertInstanceDTO with a SiteGuid, or this throws, and
            // they narrow the query to that site; other scopes span the tenant.
            if (AlertInstance.Scope == Base.Enums.Alerts.AlertScopeEnum.Site)
            {
                if (!(AlertInstance is SiteAlertInstanceDTO siteAlertInstance) || !siteAlertInstance.SiteGuid.HasValue)
                {
                    throw new ArgumentNullException("Invalid alert parameters. SiteGuid should be set for site alerts");
                }

                sharePointQueryableProperties.Site = siteAlertInstance.SiteGuid;
            }

            return sharePointQueryableProperties;
        }

        protected override (List<T>, int) processAuditData(
            IAlertContext alertContext, List<T> rawAuditData)
        {
            // Records without a CorrelationId are dropped. Example: group A holds an update and a
            // CompanyLinkUsed record, and group B holds only an update. All of A is removed, B is
            // kept, and the count is 1.
            var allEvents = rawAuditData.Where(ad => !string.IsNullOrEmpty(ad.CorrelationId))
                .GroupBy(ad => ad.CorrelationId).Where(ad => !ad.Any(isIgnoredEvent))
                .SelectMany(ad => ad).ToList();

            return (allEvents, allEvents.Count());
        }

        private bool isIgnoredEvent(T auditRecord) =>
            _ignoredFileSharingEvents.Any((auditRecord.IsOperation));

        /// <summary>
        /// Deferred: records are read from AuditData only as the result is enumerated, and each
        /// enumeration builds new detail objects.
        /// </summary>
        public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
        {
            foreach (T auditDataRecord in AuditData)
            {
                // SiteGuid is null when Site is not a parsable GUID, and SiteUrl is taken from
                // ObjectId.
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

        /// <summary>
        /// Expects a JSON array and returns the first element's NewValue, or null when the array is
        /// empty or the JSON is null.
        /// </summary>
        protected string getGroupNameFromModifiedProperties(string modifiedProperties)
        {
            var modifiedPropertiesDeserialized = JsonConvert.DeserializeObject<List<ModifiedJsonProperty>>(modifiedProperties);
            return modifiedPropertiesDeserialized?.FirstOrDefault()?.NewValue;
        }
    }
}
