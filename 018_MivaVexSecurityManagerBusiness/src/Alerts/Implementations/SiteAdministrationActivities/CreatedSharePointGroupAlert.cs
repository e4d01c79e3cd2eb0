/*
 * Describes an alert raised when a SharePoint group is created, taking the group name from the
 * record's modified properties through an inherited helper. All other behaviour comes from
 * SharePointGroupAlert.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
	public class CreatedSharePointGroupAlert : SharePointGroupAlert<SharePointBaseAuditData>
	{
		public CreatedSharePointGroupAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}

		/// <summary>
		/// Produces text such as "SharePoint group X created", where X is whatever
		/// getGroupNameFromModifiedProperties returns.
		/// </summary>
		protected override string getDetails(SharePointBaseAuditData auditData)
		{
			return "SharePoint group " + getGroupNameFromModifiedProperties(auditData.ModifiedProperties) + " created";
		}
	}
}
