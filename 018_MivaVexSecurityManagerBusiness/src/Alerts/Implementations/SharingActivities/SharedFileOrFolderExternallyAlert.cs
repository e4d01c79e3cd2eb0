/*
 * Raises a sharing alert only for files or folders shared with external users or through anonymous
 * links. processAuditData first keeps only audit records whose target user the
 * TargetUserFilterHandler selects as external, then passes them to the inherited sharing
 * processing. doesSharingLinkSatisfyAlert accepts a link that is anonymous or that has at least
 * one added user.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Alerts.Filters;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.Filters.Handlers;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SharingActivities
{
    public class SharedFileOrFolderExternallyAlert : SharedFileOrFolderAlert
    {
        public SharedFileOrFolderExternallyAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }

        protected override (List<SharePointSharingAuditData>, int) processAuditData(IAlertContext alertContext, List<SharePointSharingAuditData> rawAuditData)
        {
            // Cast throws InvalidCastException if the handler returns any item that is not a
            // SharePointSharingAuditData.
            var targetUserFilterData = new TargetUserFilterHandler(alertContext).Filter((IEnumerable<AuditData>)rawAuditData, new AlertUserSelectionDTO
            {
                Selection = AlertUserSelectionFilterEnum.External
            }).Cast<SharePointSharingAuditData>();

            return base.processAuditData(alertContext, targetUserFilterData.ToList());
        }
        
        protected override AlertSharingTypeFilterEnum sharingTypeFilter => AlertSharingTypeFilterEnum.AnyLinkPublic;

        protected override bool doesSharingLinkSatisfyAlert(SharingDataInfo sharingInfo)
        {
            // A missing sharing record never satisfies the alert.
            if (sharingInfo == null) return false;

            // An anonymous link satisfies the alert whether or not any users were added to it.
            if (sharingInfo.SharingType == AlertSharingTypeFilterEnum.AnyLinkAnonymous)
            {
                return true;
            }

            // A null list and an empty list both give false, because null compared with true is
            // false.
            return sharingInfo.UsersAddedToLink?.Any() == true;
        }
    }
}
