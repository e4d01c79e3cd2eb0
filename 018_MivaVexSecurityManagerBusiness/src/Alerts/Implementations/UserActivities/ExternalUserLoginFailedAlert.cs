/*
 * Login alert limited to external actors that marks every kept pair as a failed login, so details
 * read "failed to log in".
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations.UserActivities
{
	#region

	using MivaVex.SecurityManager.Base.DTO.Alerts;

	#endregion

	public class ExternalUserLoginFailedAlert : ExternalUserLoginActivitiesBase
	{
		public ExternalUserLoginFailedAlert(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}

		protected override bool _isLoginFailedAction => true;
	}
}
