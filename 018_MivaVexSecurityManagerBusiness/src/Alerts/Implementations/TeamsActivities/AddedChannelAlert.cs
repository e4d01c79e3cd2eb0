/*
 * Declares an alert over ChannelAuditData records, inheriting query building, processing and
 * detail output from TeamsActivitiesAlertBase.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class AddedChannelAlert : TeamsActivitiesAlertBase<ChannelAuditData>
	{
		public AddedChannelAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
