/*
 * Declares an alert over AddOnAuditData records that takes its query, pass-through processing and
 * team details unchanged from TeamsActivitiesAlertBase.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class AddedBotToTeamAlert : TeamsActivitiesAlertBase<AddOnAuditData>
	{
		public AddedBotToTeamAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
