/*
 * Reports deleted sites through SiteAdministrationActivitiesAlertBase, which supplies the query,
 * the correlation filter and the details; only the detail text is defined here.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
    public class DeletedSiteAlert : SiteAdministrationActivitiesAlertBase
    {
        public DeletedSiteAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }

        /// <summary>
        /// SourceFileName is used when it is set. Otherwise the record is read as
        /// SharePointFileAuditData for its DestinationFileName.
        /// </summary>
        protected override string getDetails(SharePointSharingAuditData auditData)
        {
            var destinationFile = string.IsNullOrEmpty(auditData.SourceFileName)
                ? ((SharePointFileAuditData)auditData).DestinationFileName
                : auditData.SourceFileName;

            return $"Site {destinationFile} deleted";
        }
    }
}
