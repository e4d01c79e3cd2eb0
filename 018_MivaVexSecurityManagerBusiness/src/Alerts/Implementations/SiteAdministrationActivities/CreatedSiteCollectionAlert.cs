/*
 * Raises site-collection-created alerts through SiteAdministrationActivitiesAlertBase. It adds the
 * rename operation to the query so that a correlated rename record can suppress a creation.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
    public class CreatedSiteCollectionAlert : SiteAdministrationActivitiesAlertBase
    {
        public CreatedSiteCollectionAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }

        /// <summary>
        /// Any correlation group that holds a renamed-site record is dropped, and the creation
        /// record in that group goes with it.
        /// </summary>
        protected override List<string> IgnoredEvents => new List<string>()
        {
            AlertAuditDefinitions.RenamedSite
        };

        protected override string getDetails(SharePointSharingAuditData auditData) => $"Site {getSiteName(auditData.Item)} created";
    }
}
