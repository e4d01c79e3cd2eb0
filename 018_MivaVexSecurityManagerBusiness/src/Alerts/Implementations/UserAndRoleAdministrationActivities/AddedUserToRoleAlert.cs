/*
 * Tenant-scoped administration alert with no additions; querying, processing and details come from
 * UserAndRoleAdministrationAlertBase.
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations.UserAndRoleAdministrationActivities
{
	#region

	using MivaVex.SecurityManager.Base.DTO.Alerts;

	#endregion

	public class AddedUserToRoleAlert : UserAndRoleAdministrationAlertBase
	{
		public AddedUserToRoleAlert(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}
	}
}
