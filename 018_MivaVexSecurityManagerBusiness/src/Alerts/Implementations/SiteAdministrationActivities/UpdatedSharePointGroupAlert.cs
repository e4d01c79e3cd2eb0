/*
 * Reports updated SharePoint groups, with the query, correlation filtering and detail fields
 * inherited from SharePointGroupAlert.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Alerts.Options.SiteAdministrationActivities.SharePointGroupUpdated;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
    public class UpdatedSharePointGroupAlert:SharePointGroupAlert<SharePointBaseAuditData>
    {
        public UpdatedSharePointGroupAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }
        
        /// <summary>
        /// Names the group from the first NewValue in ModifiedProperties; for example, a first
        /// entry with NewValue 'Members' gives 'SharePoint group Members updated'.
        /// </summary>
        protected override string getDetails(SharePointBaseAuditData auditData)
        {
            return $"SharePoint group {getGroupNameFromModifiedProperties(auditData.ModifiedProperties)} updated";
        }
    }
}
