/*
 * A file alert whose only specialisation is the detail text: "Checked in file " followed by the
 * record's Item. Querying, filtering and detail building come from
 * FileAndFolderActivitiesAlertBase.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.FileAndFolderActivities
{
    public class CheckedInFileAlert : FileAndFolderActivitiesAlertBase<SharePointFileAuditData>
    {
        public CheckedInFileAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }

        protected override string createActionText(SharePointFileAuditData data)
        {
            return $"Checked in file {data.Item}";
        }
    }
}
