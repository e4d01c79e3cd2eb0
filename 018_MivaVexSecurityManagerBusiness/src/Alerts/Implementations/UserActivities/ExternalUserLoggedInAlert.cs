/*
 * Login alert limited to external actors that marks every kept pair as a successful login, so
 * details read "logged in".
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations.UserActivities
{
	#region

	using MivaVex.SecurityManager.Base.DTO.Alerts;

	#endregion

	public class ExternalUserLoggedInAlert : ExternalUserLoginActivitiesBase
	{
		public ExternalUserLoggedInAlert(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}

		protected override bool _isLoginFailedAction => false;
	}
}
