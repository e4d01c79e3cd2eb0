/*
 * Keeps only SharePoint sharing records whose target user or group is one of the everyone-type
 * groups of the selected kind, as returned by the alert context.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;

namespace MivaVex.SecurityManager.Business.Alerts.Filters.Handlers
{
    public class EveryoneGroupsFilterHandler : AlertFilterHandlerBase<SharePointSharingAuditData, EveryoneGroupsTypeFilterEnum>
    {
        private readonly IAlertContext _alertContext;
        
        public EveryoneGroupsFilterHandler(IAlertContext alertContext)
        {
            _alertContext = alertContext;
        }
        
        public override IEnumerable<SharePointSharingAuditData> Filter(IEnumerable<SharePointSharingAuditData> originalData, EveryoneGroupsTypeFilterEnum filterSelection)
        {
            List<GroupInfo> groupInfos = _alertContext.GetEveryoneGroupsInfos(filterSelection);

            // Both the display name and the login name of each group go into one set, so a record
            // matches on either. HashSet's default string comparer makes the match exact and
            // case-sensitive.
            var searchTerms = new HashSet<string>(groupInfos
                .SelectMany(g => new List<string> {g.DisplayName, g.LoginName}));
            
                return originalData.Where(od =>
                    searchTerms.Contains(od.TargetUserOrGroupName));
        }
    }
}
