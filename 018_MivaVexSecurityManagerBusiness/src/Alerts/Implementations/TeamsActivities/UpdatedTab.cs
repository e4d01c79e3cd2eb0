/*
 * Declares an AddOnAuditData alert that takes query building, counting and team details from
 * TeamsActivitiesAlertBase.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class UpdatedTab : TeamsActivitiesAlertBase<AddOnAuditData>
	{
		public UpdatedTab(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
