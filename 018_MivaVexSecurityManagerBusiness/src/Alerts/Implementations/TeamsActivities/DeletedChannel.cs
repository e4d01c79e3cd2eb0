/*
 * Declares a ChannelAuditData alert whose querying and detail output come unchanged from
 * TeamsActivitiesAlertBase.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class DeletedChannel : TeamsActivitiesAlertBase<ChannelAuditData>
	{
		public DeletedChannel(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
