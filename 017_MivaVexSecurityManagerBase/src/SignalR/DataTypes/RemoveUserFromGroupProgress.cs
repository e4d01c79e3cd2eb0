/*
 * Progress record for removing a user from groups: group and user names, the removed role, a
 * success flag, an error message, and maximum and current group counters.
 */
namespace MivaVex.SecurityManager.Base.SignalR.DataTypes
{
    public class RemoveUserFromGroupProgress
    {
        public string GroupName { get; set; }

        public string UserName { get; set; }

        public string RemovedRole { get; set; }

        public bool IsSucess { get; set; }

        public string ErrorMessage { get; set; }

        public int MaximumNumberOfGroups { get; set; }

        public int CurrentGroupNumber { get; set; }
    }
}
