/*
 * Alert instance bound to a user, adding the user's Id, names, email, principal type Id and
 * external flag, plus nullable sign-in and deleted states.
 */
namespace MivaVex.SecurityManager.Base.Alerts.Instances
{
    public class UserAlertInstanceEntry : AlertInstanceEntry
    {
        public int UserId { get; set; }
        public string UserDisplayName { get; set; }
        public string UserName { get; set; }
        public int PrincipalTypeID { get; set; } //PrincipalType
        public bool IsExternalUser { get; set; }
        public bool? IsSignInEnabled { get; set; }
        public bool? IsDeleted { get; set; }
        public string Email { get; set; }

    }
}
