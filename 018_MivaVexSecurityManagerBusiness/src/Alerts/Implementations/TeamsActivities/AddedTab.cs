/*
 * Declares an AddOnAuditData alert that relies entirely on TeamsActivitiesAlertBase for querying,
 * counting and building team details.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class AddedTab : TeamsActivitiesAlertBase<AddOnAuditData>
	{
		public AddedTab(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
