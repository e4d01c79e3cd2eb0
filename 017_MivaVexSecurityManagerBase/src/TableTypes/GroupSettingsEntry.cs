/*
 * Row of group settings: principal id, name and description, membership-request flags and emails,
 * a second integer id, and an optional owner principal id.
 */
namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class GroupSettingsEntry
    {
        public int PrincipalID { get; set; }

        public string GroupName { get; set; }

        public bool AllowMembersEditMembership { get; set; }

        public bool OnlyAllowMembersViewMembership { get; set; }

        public bool AutoAcceptRequestToJoinLeave { get; set; }

        public string MembershipRequestEmails { get; set; }

        public string GroupDescription { get; set; }

        public int SharepointID { get; set; }

        /// <summary>
        /// Nullable, so a row can carry no owner principal.
        /// </summary>
        public int? PrincipalOwnerID { get; set; }

        public bool AllowRequestToJoinLeave { get; set; }
    }
}
