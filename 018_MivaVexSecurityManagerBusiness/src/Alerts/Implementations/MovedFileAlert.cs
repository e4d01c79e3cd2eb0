/*
 * Reports file moves from SharePoint file audit records; it reuses the file and folder alert
 * handling and only supplies the action text.
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations
{
	#region

	using MivaVex.SecurityManager.Base.DTO.Alerts;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
	using MivaVex.SecurityManager.Business.Alerts.Implementations.FileAndFolderActivities;

	#endregion

	public class MovedFileAlert : FileAndFolderActivitiesAlertBase<SharePointFileAuditData>
	{
		public MovedFileAlert(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}

		protected override string createActionText(SharePointFileAuditData data)
		{
			// Item report.docx with source a/b and destination c/d gives "Moved file report.docx
			// from a/b to c/d".
			return $"Moved file {data.Item} from {data.SourceRelativeUrl} to {data.DestinationRelativeUrl}";
		}
	}
}
