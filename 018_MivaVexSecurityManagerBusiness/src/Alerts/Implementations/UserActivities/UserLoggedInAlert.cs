/*
 * Login alert for all actors that marks each kept pair as a successful login, so details read
 * "logged in".
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations.UserActivities
{
	#region

	using MivaVex.SecurityManager.Base.DTO.Alerts;

	#endregion

	public class UserLoggedInAlert : UserLoginActivitiesBase
	{
		public UserLoggedInAlert(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}

		protected override bool _isLoginFailedAction => false;
	}
}
