/*
 * Raises alerts for SharePoint sharing activity by grouping audit records into transactions by
 * correlation id. Each transaction is classified as an anyone-with-the-link, company,
 * specific-people or direct-access share. processAuditData runs the base processing, picks a
 * sharing type from the first matching entry of UniqueOperationsPerSharingType, checks it against
 * the configured filter, and builds a SharingDataInfo through the matching handle method. Accepted
 * infos are kept in _processedSharingInfos, and GenerateAlertDetails later turns each into one
 * details record, so processAuditData must run before details are generated. A failure in one
 * transaction is logged and does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Implementations.FileAndFolderActivities;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Alerts.Utils;
using MivaVex.SecurityManager.Business.Filters;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SharingActivities
{
    public class SharedFileOrFolderAlert : FileAndFolderActivitiesAlertBase<SharePointSharingAuditData>
    {
        /// <summary>
        /// Cached result of sharingTypeFilter; null until first read, then fixed for the lifetime
        /// of the instance.
        /// </summary>
        private AlertSharingTypeFilterEnum? _sharingTypeFilter = null;
        /// <summary>
        /// Written by processAuditData and read by GenerateAlertDetails. It is never cleared, so
        /// each call appends to what earlier calls on this instance stored.
        /// </summary>
        readonly List<SharingDataInfo> _processedSharingInfos = new List<SharingDataInfo>();
        
        public SharedFileOrFolderAlert(AlertInstanceDTO alertInstance) : base(alertInstance) { }

        // GenerateAlertDetails below builds each details text from its transaction, not per event.
        protected override string createActionText(SharePointFileAuditData data) => throw new NotSupportedException();

        protected override (List<SharePointSharingAuditData>, int) processAuditData(IAlertContext alertContext,
            List<SharePointSharingAuditData> rawAuditData)
        {
            // Records without a correlation id are dropped because they cannot be tied to a
            // transaction. All records sharing an id are treated as one operation on one item.
            var sharingEvents = base.processAuditData(alertContext, rawAuditData).Item1
                .Where(ad => !string.IsNullOrEmpty(ad.CorrelationId))
                .GroupBy(ad => ad.CorrelationId);

            var toReturn = new List<SharePointSharingAuditData>();
            foreach (var sharingEventsGroup in sharingEvents)
            {
                try
                {
                    // process each operation transaction separately
                    var sharingEventsInTransaction = sharingEventsGroup.ToList();
                    var (alertSharingType, isUpdateAction) = determineAlertSharingType(sharingEventsInTransaction);
                    // The filter is a flag set, so a transaction passes when its single type is
                    // one of the selected flags; with the default union of all four types, every
                    // recognized type passes.
                    if (!sharingTypeFilter.HasFlag(alertSharingType))
                        continue; //user does not want this sharing type

                    SharingDataInfo sharingInfo = null;
                    // An unmatched transaction comes back as Any, which has no case here, so
                    // sharingInfo stays null and the default doesSharingLinkSatisfyAlert rejects
                    // it.
                    switch (alertSharingType)
                    {
                        case AlertSharingTypeFilterEnum.AnyonWhoHasTheLink:
                            sharingInfo = handleAnonymousLink(sharingEventsInTransaction, isUpdateAction);
                            break;
                        case AlertSharingTypeFilterEnum.PeopleInYourCompany:
                            sharingInfo = handleCompanyLink(sharingEventsInTransaction, isUpdateAction);
                            break;
                        case AlertSharingTypeFilterEnum.SpecificPeople:
                            sharingInfo = handleSpecificPeopleLink(sharingEventsInTransaction, isUpdateAction);
                            break;
                        case AlertSharingTypeFilterEnum.DirectAccess:
                            sharingInfo = handleDirectAccessLink(sharingEventsInTransaction);
                            break;
                    }

                    if (doesSharingLinkSatisfyAlert(sharingInfo))
                    {
                        // Only the info goes into the details list, while the whole group is
                        // returned so the base alert logic sees every record of the transaction.
                        _processedSharingInfos.Add(sharingInfo);
                        toReturn.AddRange(sharingEventsGroup); //one transaction contains all audit data for work on one file or folder
                    }
                }
                catch (Exception ex)
                {
                    // A handler failure, such as First finding no creation event, is logged with
                    // the correlation id, and only that transaction is skipped.
                    LogManager.WriteException(ex, "Error while handling SharedFileOrFolderAlert for correlation id: " + sharingEventsGroup.Key, logAlways: false);
                }
            }

            // The count is the number of accepted transactions held by this instance, not the
            // number of audit records returned.
            return (toReturn, _processedSharingInfos.Count);
        }

        /// <summary>
        /// Lazy iterator that builds one details record per accepted transaction when enumerated; a
        /// site guid that does not parse becomes null instead of throwing.
        /// </summary>
        public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
        {
            foreach (var processedSharingDataInfo in _processedSharingInfos)
            {
                yield return new SpObjectAlertDetailsData
                {
                    PerformedBy = processedSharingDataInfo.CreatedBy,
                    PerformedOn = processedSharingDataInfo.Date,
                    IpAddress = processedSharingDataInfo.IpAddress,
                    SiteUrl = processedSharingDataInfo.SiteUrl,
                    SiteGuid = Guid.TryParse(processedSharingDataInfo.SiteGuid, out var siteGuidTemp)
                        ? siteGuidTemp
                        : (Guid?)null,
                    SiteDatabaseId = getSiteDatabaseId(),
                    SpObjectName = processedSharingDataInfo.ExtractFileOrFolderName(),
                    SpObjectFullUrl = processedSharingDataInfo.ItemFullUrl,
                    SpObjectRelativeUrl = processedSharingDataInfo.ItemRelativeUrl,
                    Details = processedSharingDataInfo.CreateActionText(),
                };
            }
        }

        /// <summary>
        /// Matching table scanned in order by determineAlertSharingType; the first entry whose
        /// created or updated set is fully present in a transaction wins, so order decides
        /// overlaps. An entry with a null set can match only through its other set; the second
        /// anonymous entry, for instance, matches a transaction holding only AnonymousLinkUsed and
        /// reports it as an update.
        /// </summary>
        protected static readonly List<SharingTypeUniqueEventKey> UniqueOperationsPerSharingType = new List<SharingTypeUniqueEventKey>
        {
            new SharingTypeUniqueEventKey
            {
                LinkType = AlertSharingTypeFilterEnum.AnyonWhoHasTheLink,
                UniqueCreatedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    AlertAuditDefinitions.AnonymousLinkCreated
                },
                UniqueUpdatedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    AlertAuditDefinitions.AnonymousLinkUpdated
                }
            },
            new SharingTypeUniqueEventKey
            {
                LinkType = AlertSharingTypeFilterEnum.AnyonWhoHasTheLink,
                UniqueUpdatedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    AlertAuditDefinitions.AnonymousLinkUsed
                }
            },

            new SharingTypeUniqueEventKey
            {
                LinkType = AlertSharingTypeFilterEnum.PeopleInYourCompany,
                UniqueCreatedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    AlertAuditDefinitions.CompanyLinkCreated
                },
                UniqueUpdatedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    AlertAuditDefinitions.CompanyLinkUsed
                }
            },

            new SharingTypeUniqueEventKey
            {
                LinkType = AlertSharingTypeFilterEnum.SpecificPeople,
                UniqueCreatedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    AlertAuditDefinitions.SecureLinkCreated,
                    AlertAuditDefinitions.AddedToSecureLink
                },
                UniqueUpdatedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    AlertAuditDefinitions.AddedToSecureLink
                }
            },
            new SharingTypeUniqueEventKey
            {
                LinkType = AlertSharingTypeFilterEnum.SpecificPeople,
                UniqueUpdatedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    AlertAuditDefinitions.SecureLinkUpdated
                }
            },

            new SharingTypeUniqueEventKey
            {
                LinkType = AlertSharingTypeFilterEnum.DirectAccess,
                UniqueCreatedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    AlertAuditDefinitions.SharedFileFolderSite,
                }
            },
        };

        /// <summary>
        /// Flattened view of one accepted transaction: the acting user, time, site and item come
        /// from one chosen event, plus, for specific-people and direct-access shares, every target
        /// user gathered from the transaction.
        /// </summary>
        public class SharingDataInfo
        {
            public AlertSharingTypeFilterEnum SharingType { get; set; }
            public string CreatedBy { get; set; }
            public DateTime Date { get; set; }
            public string IpAddress { get; set; }
            public bool IsUpdateAction { get; set; }
            public string SiteGuid { get; set; }
            public string SiteUrl { get; set; }
            public string ItemRelativeUrl { get; set; }
            public string ItemFullUrl { get; set; }
            public string ItemName { get; set; }
            public bool IsEditLink { get; set; }
            
            public string PermissionsGranted { get; set; }
            /// <summary>
            /// Case-insensitive, so the same user added by several events appears once in the
            /// details text.
            /// </summary>
            public HashSet<string> UsersAddedToLink = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// Builds the details text. Link kinds use the enum descriptions chosen by IsEditLink,
            /// while specific-people and direct-access texts list UsersAddedToLink joined with
            /// commas, with each name passed through AddCustomMarkupForUsername.
            /// </summary>
            public string CreateActionText()
            {
                switch (SharingType)
                {
                    case AlertSharingTypeFilterEnum.AnyonWhoHasTheLink:
                        return (IsEditLink
                            ? SharingLinkKindEnum.AnonymousEdit.GetDescription()
                            : SharingLinkKindEnum.AnonymousView.GetDescription());
                    case AlertSharingTypeFilterEnum.PeopleInYourCompany:
                        return (IsEditLink
                            ? SharingLinkKindEnum.CompanyEdit.GetDescription()
                            : SharingLinkKindEnum.CompanyView.GetDescription());
                    case AlertSharingTypeFilterEnum.SpecificPeople:
                        return
                            $"Specific people with access to the shared link can {(IsEditLink ? "edit" : "view")}. People with link: {string.Join(", ", UsersAddedToLink.Select(AlertMailUtils.AddCustomMarkupForUsername))}";
                    case AlertSharingTypeFilterEnum.DirectAccess:
                        return $"Granted {PermissionsGranted} permissions levels to: {string.Join(", ", UsersAddedToLink.Select(AlertMailUtils.AddCustomMarkupForUsername))}";
                    case AlertSharingTypeFilterEnum.Any:
                    default:
                        return "Unknown sharing event.";
                }
            }

            /// <summary>
            /// Prefers ItemName, then the last path segment of the relative url, then of the full
            /// url. For example "/sites/a/Docs/report.docx" yields "report.docx", while a url
            /// ending in '/' yields an empty string.
            /// </summary>
            public string ExtractFileOrFolderName()
            {
                if (!string.IsNullOrEmpty(ItemName))
                {
                    return ItemName;
                }

                var itemSourceUrl = ItemRelativeUrl ?? ItemFullUrl;
                if (string.IsNullOrEmpty(itemSourceUrl))
                {
                    return string.Empty;
                }

                return itemSourceUrl.Split('/').LastOrDefault();
            }
        }

        /// <summary>
        /// One row of the matching table: a sharing type with the operation names whose presence
        /// identifies a create or an update of it.
        /// </summary>
        protected class SharingTypeUniqueEventKey
        {
            public AlertSharingTypeFilterEnum LinkType { get; set; }
            public HashSet<string> UniqueCreatedEvents { get; set; }
            public HashSet<string> UniqueUpdatedEvents { get; set; }

            /// <summary>
            /// Every name in a set must appear among the transaction's operation names for that set
            /// to count, and a null set never counts. The result is an update only when the created
            /// set fails and the updated set matches. For specific people, a transaction holding
            /// SecureLinkCreated and AddedToSecureLink is a create, and one holding
            /// AddedToSecureLink alone is an update.
            /// </summary>
            public (bool condition, bool isUpdate) CheckIfEventsMatchKey(HashSet<string> auditDataEvents)
            {
                var isCreate = UniqueCreatedEvents?.IsSubsetOf(auditDataEvents) ?? false;
                var isUpdate = UniqueUpdatedEvents?.IsSubsetOf(auditDataEvents) ?? false;
                return (isCreate || isUpdate, !isCreate && isUpdate);
            }
        }

        (AlertSharingTypeFilterEnum alertSharingType, bool isUpdateAction) determineAlertSharingType(List<SharePointSharingAuditData> auditData)
        {
            // Built with the same case-insensitive comparer as the key sets, so operation names
            // match regardless of case.
            var eventsInTransaction = new HashSet<string>(auditData.Select(ad => ad.RealOperationName), StringComparer.OrdinalIgnoreCase);
            foreach (var uniqueOperationKey in UniqueOperationsPerSharingType)
            {
                var (condition, isUpdateAction) = uniqueOperationKey.CheckIfEventsMatchKey(eventsInTransaction);
                if (condition)
                {
                    return (uniqueOperationKey.LinkType, isUpdateAction);
                }
            }
            // No table entry matched; processAuditData has no handler for Any, so the transaction
            // produces no info.
            return (AlertSharingTypeFilterEnum.Any, false);
        }

        private SharingDataInfo handleAnonymousLink(List<SharePointSharingAuditData> auditData, bool isUpdate)
        {
            // Updates and link-use transactions produce no alert for this type; only creation
            // does.
            if (isUpdate)
            {
                return null;
            }

            // First throws when no creation event is present, and the catch in processAuditData
            // logs it and skips the transaction.
            var createOrUpdateLinkEvent = auditData.First(ad => ad.IsOperation(AlertAuditDefinitions.AnonymousLinkCreated));
            return mapAuditDataToSharingInfo(createOrUpdateLinkEvent, isUpdate, AlertSharingTypeFilterEnum.AnyonWhoHasTheLink);
        }

        private SharingDataInfo handleCompanyLink(List<SharePointSharingAuditData> auditData, bool isUpdate)
        {
            // As with anonymous links, only a creation produces an alert; updates and link use
            // yield null.
            if (isUpdate)
            {
                return null;
            }

            var createOrUpdateLinkEvent = auditData.First(ad => ad.IsOperation(AlertAuditDefinitions.CompanyLinkCreated));
            return mapAuditDataToSharingInfo(createOrUpdateLinkEvent, isUpdate, AlertSharingTypeFilterEnum.PeopleInYourCompany);
        }

        private SharingDataInfo handleSpecificPeopleLink(List<SharePointSharingAuditData> auditDataList, bool isUpdate)
        {
            // All AddedToSecureLink events are collected because one transaction can add several
            // recipients. The first supplies user, time and item details, and each event adds its
            // target to UsersAddedToLink. Without such events the transaction yields null and is
            // rejected.
            var linkEvents = auditDataList.Where(ad => ad.IsOperation(AlertAuditDefinitions.AddedToSecureLink)).ToList();
            if (!linkEvents.Any())
            {
                return null;
            }

            var toReturn = mapAuditDataToSharingInfo(linkEvents.First(), isUpdate, AlertSharingTypeFilterEnum.SpecificPeople);
            foreach (var linkEvent in linkEvents)
            {
                toReturn.UsersAddedToLink.Add(linkEvent.TargetUserOrGroupName);
            }
            return toReturn;
        }

        private SharingDataInfo handleDirectAccessLink(List<SharePointSharingAuditData> auditDataList)
        {
            var linkEvents = auditDataList.Where(ad => ad.IsOperation(AlertAuditDefinitions.SharedFileFolderSite)).ToList();
            if (!linkEvents.Any())
            {
                return null;
            }

            // Mapping returns null when the first event carries no permissions text, and then the
            // whole transaction is rejected.
            var toReturn = mapAuditDataToDirectAccessLink(linkEvents.First(), false, AlertSharingTypeFilterEnum.DirectAccess);
            if (toReturn == null)
            {
                return null;
            }

            foreach (var linkEvent in linkEvents)
            {
                toReturn.UsersAddedToLink.Add(linkEvent.TargetUserOrGroupName);
            }
            return toReturn;
        }

        //mapAuditDataToSharingInfo for: AnonymousLinkCreated, CompanyLinkCreated, AddedToSecureLink
        private static SharingDataInfo mapAuditDataToSharingInfo(SharePointSharingAuditData createOrUpdateLinkEvent,
            bool isUpdateAction, AlertSharingTypeFilterEnum linkType)
        {
            // Edit versus view is read from EventData with a case-sensitive search for "Edit";
            // missing EventData counts as a view link.
            var isEditLink = createOrUpdateLinkEvent.EventData?.Contains("Edit") ?? false;
            return new SharingDataInfo
            {
                SharingType = linkType,
                CreatedBy = createOrUpdateLinkEvent.UserId,
                IsUpdateAction = isUpdateAction,
                SiteGuid = createOrUpdateLinkEvent.Site,
                SiteUrl = createOrUpdateLinkEvent.SiteUrl,
                ItemRelativeUrl = createOrUpdateLinkEvent.SourceRelativeUrl,
                ItemFullUrl = createOrUpdateLinkEvent.ObjectId,
                ItemName = createOrUpdateLinkEvent.SourceFileName,
                IpAddress = createOrUpdateLinkEvent.IpAddress,
                IsEditLink = isEditLink,

                Date = createOrUpdateLinkEvent.CreationTime
            };
        }

        private static SharingDataInfo mapAuditDataToDirectAccessLink(SharePointSharingAuditData linkEvent,
            bool isUpdateAction, AlertSharingTypeFilterEnum linkType)
        {
            // The greedy group takes everything between the first opening tag and the last closing
            // tag; for "<Permissions granted>Contribute</Permissions granted>" it yields
            // "Contribute".
            var regexPermissionsGranted = new Regex("<Permissions granted>(?<permissions>.+)</Permissions granted>",
                RegexOptions.IgnoreCase);
            var match = regexPermissionsGranted.Match(linkEvent.EventData ?? string.Empty);
            var permissionsGranted = string.Empty;
            if (match.Success && match.Groups["permissions"].Success)
            {
                permissionsGranted = match.Groups["permissions"].Value;
            }

            // An event without a permissions value cannot fill the "Granted ... permissions" text,
            // so it yields null.
            if (string.IsNullOrEmpty(permissionsGranted))
            {
                return null;
            }
            return new SharingDataInfo
            {
                SharingType = linkType,
                CreatedBy = linkEvent.UserId,
                IsUpdateAction = isUpdateAction,
                SiteGuid = linkEvent.Site,
                SiteUrl = linkEvent.SiteUrl,
                ItemRelativeUrl = linkEvent.SourceRelativeUrl,
                ItemFullUrl = linkEvent.ObjectId,
                ItemName = linkEvent.SourceFileName,
                IpAddress = linkEvent.IpAddress,
                
                PermissionsGranted = permissionsGranted,

                Date = linkEvent.CreationTime
            };
        }

        /// <summary>
        /// Reads the configured sharing-type filter once and caches it. A missing configuration or
        /// Any is widened to the union of the four concrete flags, so the HasFlag check in
        /// processAuditData accepts every recognized type.
        /// </summary>
        protected virtual AlertSharingTypeFilterEnum sharingTypeFilter
        {
            get
            {
                if (_sharingTypeFilter.HasValue)
                {
                    return _sharingTypeFilter.Value;
                }

                var configuredFilter = AlertInstance.AdditionalConfiguration?.GetFirstOrDefaultFilterValue<AlertSharingTypeFilterEnum>(BuiltinFilters.AlertSharingTypeFilter)
                    ?? AlertSharingTypeFilterEnum.Any;
                _sharingTypeFilter = configuredFilter == AlertSharingTypeFilterEnum.Any
                    ? AlertSharingTypeFilterEnum.DirectAccess | AlertSharingTypeFilterEnum.PeopleInYourCompany |
                      AlertSharingTypeFilterEnum.SpecificPeople | AlertSharingTypeFilterEnum.AnyonWhoHasTheLink
                    : configuredFilter;
                return _sharingTypeFilter.Value;
            }
        }

        /// <summary>
        /// Default acceptance rule: any built info passes, and null fails. Null comes from a
        /// skipped update, missing events, missing permissions or an unmatched type. Subclasses can
        /// override this to add conditions.
        /// </summary>
        protected virtual bool doesSharingLinkSatisfyAlert(SharingDataInfo sharingInfo) => sharingInfo != null;
    }
}
