/*
 * Shared logic for SharePoint file and folder activity alerts. createAuditQuery limits the audit
 * query by tenant, operations and date range, then by site, web, list or item GUID depending on
 * the alert instance, and adds the OneDrive workload for OneDrive sites. processAuditData then
 * drops noise events and, for file-scoped alerts, keeps only records under the alert's relative
 * URL, because the query itself does not narrow to a file. GenerateAlertDetails maps each
 * remaining record to an SpObjectAlertDetailsData whose Details text comes from the subclass's
 * createActionText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.FileAndFolderActivities
{
    public abstract class FileAndFolderActivitiesAlertBase<TSharePointFileAuditData> : AlertBase<TSharePointFileAuditData>
        where TSharePointFileAuditData : SharePointFileAuditData, new()
    {
        /// <summary>
        /// Entries are matched as case-insensitive substrings of SourceRelativeUrl, so a path such
        /// as "/sites/a/Style Library/site.css" is ignored wherever the entry appears in it.
        /// </summary>
        private readonly List<string> _ignoredSPListCollection = new List<string>()
        {
            "FormServerTemplates",
            "Style Library",
            "SiteAssets",
            "PublishedFeed",
            "SiteCollectionImages",
            "PublishingImages",
            "_catalogs",
            "User Photos/Profile Pictures"
        };

        protected FileAndFolderActivitiesAlertBase(MivaVex.SecurityManager.Base.DTO.Alerts.AlertInstanceDTO alertInstance)
            : base(alertInstance)
        {
        }

        /// <summary>
        /// This is an iterator: records are mapped only as the result is enumerated, and each
        /// enumeration walks AuditData again. SiteGuid is null when Site does not parse as a GUID.
        /// </summary>
        public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
        {
            foreach (var auditData in AuditData)
            {
                yield return new SpObjectAlertDetailsData()
                {
                    PerformedBy = auditData.UserId,
                    PerformedOn = auditData.CreationTime,
                    IpAddress = auditData.IpAddress,
                    SiteUrl = auditData.SiteUrl,
                    SiteGuid = Guid.TryParse(auditData.Site, out var site) ? site : (Guid?)null,
                    SiteDatabaseId = getSiteDatabaseId(),
                    SpObjectName = auditData.SourceFileName,
                    SpObjectFullUrl = auditData.ObjectId,
                    SpObjectRelativeUrl = auditData.SourceRelativeUrl,
                    Details = createActionText(auditData),
                };
            }
        }

        protected abstract string createActionText(SharePointFileAuditData data);

        protected override (List<TSharePointFileAuditData>, int) processAuditData(
            IAlertContext alertContext, List<TSharePointFileAuditData> rawAuditData)
        {
            // Noise events are removed first, and the file-scope prefix check below runs on what
            // is left. The returned count is the size of the final list.
            List<TSharePointFileAuditData> resultData = rawAuditData
                .Where(data => !isEventIgnored(data)).ToList();

            // Uses a prefix match with the default StartsWith, so a file-scoped alert keeps every
            // record whose SourceRelativeUrl begins with the alert's RelativeUrl.
            if (AlertInstance is MivaVex.SecurityManager.Base.DTO.Alerts.SpObjectAlertInstanceDTO spoAlertInstance &&
                spoAlertInstance.SPObjectType == SharePointObjectTypeEnum.File)
            {
                resultData =
                    resultData.Where(data => 
                        data.SourceRelativeUrl.StartsWith(spoAlertInstance.RelativeUrl)).ToList();
            }

            return (resultData, resultData.Count);
        }

        /// <summary>
        /// FileAccessed events are ignored when the object is an .aspx page or the actor is the
        /// AppSharePoint system user, compared case-insensitively. Any event under a path in the
        /// ignored list is ignored whatever its operation.
        /// </summary>
        protected bool isEventIgnored(SharePointFileAuditData data)
        {
            bool isIgnored = false;
            if (data.IsOperation(AlertAuditDefinitions.FileAccessed))
            {
                isIgnored = data.ObjectId.EndsWith(".aspx") ||
                       data.ActorUser.Equals(AlertSystemUsers.AppSharePoint, StringComparison.OrdinalIgnoreCase);
            }

            return isIgnored || _ignoredSPListCollection.Any(hidden =>
                data.SourceRelativeUrl.Contains(hidden, StringComparison.OrdinalIgnoreCase));
        }

        protected override BaseQueryableProperties createAuditQuery(
            IAlertContext alertContext,
            List<string> effectiveAuditEvents)
        {
            // Scopes other than Site and SpObject keep only these tenant, operation and date
            // conditions.
            var queryProperties = new SharePointQueryableProperties
            {
                OrganizationId = alertContext.TenantGuid,
                Operation = QueryDataMapper.CreateQueryableCollection(effectiveAuditEvents.ToList(), false),
                CreationTime = createQueryableDateRange()
            };

            // A site-scoped alert must be a SiteAlertInstanceDTO with a SiteGuid; otherwise an
            // ArgumentNullException is thrown before the query is returned.
            if (AlertInstance.Scope == AlertScopeEnum.Site)
            {
                if (!(AlertInstance is MivaVex.SecurityManager.Base.DTO.Alerts.SiteAlertInstanceDTO siteAlertInstance) ||
                    siteAlertInstance.SiteGuid is null)
                {
                    throw new ArgumentNullException("Invalid alert parameters. SiteGuid should be set for site alerts");
                }

                queryProperties.Site = siteAlertInstance.SiteGuid;
                
                if(siteAlertInstance.SiteType == Base.Enums.SiteTypeEnum.Onedrive)
                {
                    queryProperties.Workload.List.Add(Audit.Enum.AuditWorkloadEnum.OneDrive.GetDescription());
                }
            }

            if (AlertInstance.Scope == AlertScopeEnum.SpObject)
            {
                if (!(AlertInstance is MivaVex.SecurityManager.Base.DTO.Alerts.SpObjectAlertInstanceDTO spoAlertInstance) ||
                    spoAlertInstance.SiteGuid is null)
                {
                    throw new ArgumentNullException("Invalid alert parameters. SiteGuid should be set for spo alerts");
                }

                queryProperties.Site = spoAlertInstance.SiteGuid;
                // Web, list and item alerts each narrow the query by their SPGuid on the matching
                // field. File adds nothing here and is narrowed by URL in processAuditData. Any
                // other object type throws ArgumentOutOfRangeException.
                switch (spoAlertInstance.SPObjectType)
                {
                    case SharePointObjectTypeEnum.Web:
                        queryProperties.WebId = spoAlertInstance.SPGuid;
                        break;

                    case SharePointObjectTypeEnum.List:
                        queryProperties.ListId = spoAlertInstance.SPGuid;
                        break;

                    case SharePointObjectTypeEnum.Item:
                        queryProperties.ListItemUniqueId = spoAlertInstance.SPGuid;
                        break;

                    case SharePointObjectTypeEnum.File:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
                if(spoAlertInstance.SiteType == Base.Enums.SiteTypeEnum.Onedrive)
                {
                    queryProperties.Workload.List.Add(Audit.Enum.AuditWorkloadEnum.OneDrive.GetDescription());
                }
            }

            return queryProperties;
        }
    }
}
