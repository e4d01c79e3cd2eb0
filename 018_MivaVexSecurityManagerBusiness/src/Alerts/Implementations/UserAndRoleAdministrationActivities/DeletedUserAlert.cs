/*
 * Tenant-scoped administration alert that adds nothing of its own; all behaviour comes from
 * UserAndRoleAdministrationAlertBase.
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations.UserAndRoleAdministrationActivities
{
	#region

	using MivaVex.SecurityManager.Base.DTO.Alerts;

	#endregion

	public class DeletedUserAlert : UserAndRoleAdministrationAlertBase
	{
		public DeletedUserAlert(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}
	}
}
