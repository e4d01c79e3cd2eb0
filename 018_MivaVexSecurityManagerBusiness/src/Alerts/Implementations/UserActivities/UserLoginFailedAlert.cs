/*
 * Login alert for all actors that marks each kept pair as a failed login, so details read "failed
 * to log in".
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations.UserActivities
{
	#region

	using MivaVex.SecurityManager.Base.DTO.Alerts;

	#endregion

	public class UserLoginFailedAlert : UserLoginActivitiesBase
	{
		public UserLoginFailedAlert(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}

		protected override bool _isLoginFailedAction => true;
	}
}
