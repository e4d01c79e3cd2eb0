/*
 * Declares an AddOnAuditData alert whose whole behaviour is inherited from
 * TeamsActivitiesAlertBase. The operations it matches come from the effective audit events.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class AddedConnector : TeamsActivitiesAlertBase<AddOnAuditData>
	{
		public AddedConnector(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
