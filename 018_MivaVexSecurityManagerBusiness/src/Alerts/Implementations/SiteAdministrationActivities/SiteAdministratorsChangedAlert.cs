/*
 * Reports changes to site collection administrators, at tenant scope or for a single site.
 * createAuditQuery builds a SharePoint audit query that also fetches site collection creation
 * events. processAuditData uses those events to drop every record that shares a correlation ID
 * with a creation, so changes tied to a site's creation are not reported. GenerateAlertDetails
 * turns each remaining record into a site detail entry that says whether a user was added or
 * removed.
 */
using MivaVex.SecurityManager.Base.Helpers.DateTimeHelpers;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.Helpers.ExtensionMethods.Enums;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Alerts.Utils;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
    public class SiteAdministratorsChangedAlert : AlertBase<SharePointSharingAuditData>
    {
        public SiteAdministratorsChangedAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }

        protected override BaseQueryableProperties createAuditQuery(IAlertContext alertContext, List<string> effectiveAuditEvents)
        {
            // The events are copied into a new list, so the Add below does not change the caller's
            // list.
            var operationsToQuery = new List<string>(effectiveAuditEvents);
            // Creation events are queried only so that processAuditData can find and exclude their
            // correlated records.
            operationsToQuery.Add(AlertAuditDefinitions.SiteCollectionCreated);


            var property = new SharePointQueryableProperties
            {
                OrganizationId = alertContext.TenantGuid,
                Operation = QueryDataMapper.CreateQueryableCollection(operationsToQuery, false),
                CreationTime = createQueryableDateRange()
            };

            // A tenant-scoped alert has no site restriction.
            if (AlertInstance.Scope == Base.Enums.Alerts.AlertScopeEnum.Tenant)
            {
                 return property;
            }

            // Any scope other than Tenant or Site throws.
            if (AlertInstance.Scope != Base.Enums.Alerts.AlertScopeEnum.Site)
            {
                throw new ArgumentOutOfRangeException($"Alert doesn't support {AlertInstance.Scope}");
            }

            // The as cast gives null when the instance is not a SiteAlertInstanceDTO, so both that
            // case and a missing SiteGuid throw.
            var siteInstance = AlertInstance as SiteAlertInstanceDTO;
            if (siteInstance?.SiteGuid == null)
            {
                throw new ArgumentNullException("Invalid alert parameters. SiteGuid should be set for site alerts");
            }

            property.Site = siteInstance.SiteGuid;

            // For personal sites the OneDrive workload is added to the query.
            if (siteInstance.SiteType == SiteTypeEnum.Personal)
            {
                property.Workload.List.Add(AuditWorkloadEnum.OneDrive.GetDescription());
            }

            return property;
        }

        protected override (List<SharePointSharingAuditData>, int) processAuditData(IAlertContext alertContext, List<SharePointSharingAuditData> rawAuditData)
        {
            // Records with no correlation ID are dropped. A correlation group with three records,
            // one of them SiteCollectionCreated, is dropped whole, creation record included. A
            // group that holds only an admin change is kept.
            var filteredAuditData = rawAuditData
                .Where(ad => !string.IsNullOrEmpty(ad.CorrelationId))
                .GroupBy(ad => ad.CorrelationId)
                .Where(ad => !ad.Any(a => a.IsOperation(AlertAuditDefinitions.SiteCollectionCreated)))
                .SelectMany(ad => ad)
                .ToList();

            // The count is the number of records that remain.
            return (filteredAuditData, filteredAuditData.Count);
        }

        public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
        {
            foreach (var ad in AuditData)
            {
                var personInvolved = ad.TargetUserOrGroupName;

                var alertDetails = new SiteAlertDetailsData
                {
                    PerformedBy = ad.UserId,
                    PerformedOn = ad.CreationTime,
                    IpAddress = ad.IpAddress,
                    SiteUrl = ad.SiteUrl,
                    SiteGuid = Guid.TryParse(ad.Site, out var parsedSiteGuid) ? parsedSiteGuid : default(Guid?),
                    SiteDatabaseId = getSiteDatabaseId(),
                    Details = (isRemoveAuditAction(ad) ? $"Removed {AlertMailUtils.AddCustomMarkupForUsername(personInvolved)} from site administrators" : $"Added {AlertMailUtils.AddCustomMarkupForUsername(personInvolved)} to site administrators")
                };

                yield return alertDetails;
            }
        }

        private bool isRemoveAuditAction(SharePointSharingAuditData auditData)
        {
            // True only for the SiteCollectionAdminRemoved operation.
            return auditData.IsOperation(AlertAuditDefinitions.SiteCollectionAdminRemoved);
        }
    }
}
