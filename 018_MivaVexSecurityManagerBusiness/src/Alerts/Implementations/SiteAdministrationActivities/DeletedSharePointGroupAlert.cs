/*
 * Reports deleted SharePoint groups. SharePointGroupAlert handles the query, the filtering and the
 * site details, and this class only supplies the detail text.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Alerts.Options.SiteAdministrationActivities.SharePointGroupDeleted;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
    public class DeletedSharePointGroupAlert : SharePointGroupAlert<SharePointBaseAuditData>
    {
        public DeletedSharePointGroupAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }
        
        /// <summary>
        /// The group name is the first NewValue in ModifiedProperties. An empty or null list leaves
        /// the name blank, which gives 'SharePoint group  deleted'.
        /// </summary>
        protected override string getDetails(SharePointBaseAuditData auditData)
        {
           return $"SharePoint group {getGroupNameFromModifiedProperties(auditData.ModifiedProperties)} deleted";
        }
    }
}
