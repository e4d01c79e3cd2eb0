/*
 * Reports file uploads from SharePoint file audit records, reusing the file and folder alert
 * handling and only supplying the action text.
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations
{
	#region

	using MivaVex.SecurityManager.Base.DTO.Alerts;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
	using MivaVex.SecurityManager.Business.Alerts.Implementations.FileAndFolderActivities;

	#endregion

	public class UploadedFileAlert : FileAndFolderActivitiesAlertBase<SharePointFileAuditData>
	{
		public UploadedFileAlert(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}

		protected override string createActionText(SharePointFileAuditData data)
		{
			// Only the item is shown; other fields of the record are not part of the text.
			return $"Uploaded file {data.Item}";
		}
	}
}
