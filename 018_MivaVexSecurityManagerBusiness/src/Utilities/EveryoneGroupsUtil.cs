/*
 * Holds lower-case login and claim strings for broad built-in principals such as everyone or all
 * authenticated users, in online, on-premises and Active Directory forms.
 */
namespace MivaVex.SecurityManager.Business.Utilities
{
    public class EveryoneGroupsUtil
    {
        public const string Everyone = "c:0(.s|true";
        public const string EveryoneOnPrem = "everyone";
        public const string EveryoneAD = "nt authority\\authenticated users";

        public const string EveryoneExceptExternal = "rolemanager|spo-grid-all-users";
        /// <summary>
        /// Holds the same role value as the constant above, with a claim prefix in front.
        /// </summary>
        public const string EveryoneExceptExternalUsersClaims = "c:0-.f|rolemanager|spo-grid-all-users";
        
        public const string AllUsers = "all users (windows)";
        public const string AllAuthenticatedUsers = "all users (membership)";
        public const string AllAuthenticatedUsersOnPrem = "all authenticated users";
    }
}
