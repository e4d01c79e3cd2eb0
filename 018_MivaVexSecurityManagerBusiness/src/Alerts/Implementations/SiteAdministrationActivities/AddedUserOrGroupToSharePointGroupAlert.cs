/*
 * Builds the details text for an alert raised when a user or group is added to a SharePoint group,
 * working from sharing audit records. The group name is cut out of the record's raw event data
 * with a regex. Everything else about the alert is inherited from SharePointGroupAlert.
 */
using System.Text.RegularExpressions;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
	public class AddedUserOrGroupToSharePointGroupAlert : SharePointGroupAlert<SharePointSharingAuditData>
	{
		public AddedUserOrGroupToSharePointGroupAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}

		protected override string getDetails(SharePointSharingAuditData auditData)
		{
			return "Added user " + auditData.TargetUserOrGroupName + " to SharePoint group " +
			       getGroupName(auditData.EventData);
		}

		/// <summary>
		/// The match is greedy, so it takes everything between the first &lt;Group&gt; and the last
		/// &lt;/Group&gt; on one line. With no match, Groups[1].Value is an empty string, and the
		/// text ends with an empty group name.
		/// </summary>
		private string getGroupName(string eventData)
		{
			//<Group>SharepointLibGroup</Group>
			return Regex.Match(eventData, "<Group>(.*)</Group>").Groups[1].Value;
		}
	}
}
